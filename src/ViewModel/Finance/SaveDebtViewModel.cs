/*
 * Records one debt entered by hand against a provider picked from a list. The constructor loads
 * every provider for the picker and starts a Debt dated now. Save validates that Debt, then copies
 * it, along with the selected provider's RFC and name, into an Xml model. It inserts the model
 * through the debt manager for the wallet, publishes "ReloadSave" and closes the window passed as
 * the command parameter.
 */
using Logic.Managers;
using Logic.Managers.Util;
using Logic.Models;
using Logic.Models.Finance;
using Logic.Models.Util;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using BrataVan.Helpers;
using HandyControl.Controls;

namespace BrataVan.ViewModel.Finance;

public class SaveDebtViewModel : INotifyPropertyChanged, IDisposable
{
    private UTIL_ProviderManager ProviderManager = new();
    private FIN_DebtManager DebtManager = new();

    /// <summary>
    /// The constructor sets neither id, so both stay 0 unless the caller assigns them before
    /// saving.
    /// </summary>
    public int _WalletID { get; set; }
    public int _IdUsuario { get; set; }
    private readonly EventAggregatorHelper _eventAggregator;


    private Debt _debt;
    public Debt Debt
    {
        get { return _debt; }
        set
        {
            _debt = value;
            OnPropertyChanged(nameof(Debt));
        }
    }
    /// <summary>
    /// Set by the view's provider picker. It stays null until the user picks a provider, and Save
    /// depends on it.
    /// </summary>
    public UTIL_Provider SelectedProvider { get; set; }

    private ObservableCollection<UTIL_Provider> _providers;
    public ObservableCollection<UTIL_Provider> Providers
    {
        get { return _providers; }
        set
        {
            _providers = value;
            OnPropertyChanged(nameof(Providers));
        }
    }


    public ICommand SaveCommand { get; }



    public SaveDebtViewModel()
    {
        // SeedData replaces this Debt on success with one whose DateFactura is the current time.
        // This first instance remains only when loading fails.
        Debt = new Debt();
        SaveCommand = new RelayCommandHelper<System.Windows.Window>(Save);
        _eventAggregator = new EventAggregatorHelper();
        SeedData();
    }

    #region Methods
    public void SeedData()
    {
        // Passes null where ProviderViewModel passes a wallet id, so the picker is not narrowed to
        // _WalletID here.
        ProviderManager.GetAllBy(null);
        if (ProviderManager.Success)
        {
            Providers = new ObservableCollection<UTIL_Provider>(ProviderManager.DataList);
            Debt = new Debt
            {
                DateFactura = DateTime.Now
            };
        }
        else
        {
            HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {ProviderManager.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
    private void Save(System.Windows.Window window)
    {
        // Nothing happens on invalid input. The messages appear as field errors on Debt.
        if (IsValid())
        {
            try
            {
                var Model = new Xml
                {
                    DateFactura = Debt.DateFactura,
                    Folio = Debt.Folio,
                    TotalMXN = Debt.TotalMXN,
                    TotalUSD = Debt.TotalUSD,
                    PaymentConcept = Debt.ConceptCustom,
                    Moneda = Debt.TotalMXN > 0 ? "MXN" : "USD",
                    IdUserCreated = _IdUsuario,
                    ProviderRFC = SelectedProvider.RFC!,
                    ProviderName = SelectedProvider.ProviderName!
                };

                DebtManager.InsertSingle(Model, _WalletID, Debt.ConceptCustom);
                if (!DebtManager.Success)
                {
                    HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {DebtManager.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    _eventAggregator.Publish("ReloadSave");
                    // The window is closed only after a successful insert, so a failed save leaves
                    // the form open for correction.
                    window.Close();
                }
            }
            catch (Exception ex)
            {
                // With no provider selected, reading SelectedProvider.RFC above throws. This
                // branch turns that into a prompt to pick one instead of showing the exception
                // text.
                if (SelectedProvider is null)
                {
                    HandyControl.Controls.MessageBox.Show($"Debes seleccionar un proveedor de la lista.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }

    private bool IsValid()
    {
        // Clears earlier errors first, so only the current problems stay shown.
        Debt.ClearAllErrors();
        bool hasAnyError = false;

        // Folio and ConceptCustom are both required. All checks run, so every failing field is
        // flagged at once.
        if (string.IsNullOrEmpty(Debt.Folio))
        {
            hasAnyError = true;
            Debt.AddError(nameof(Debt.Folio), "El campo es requerido");
        }
        if (string.IsNullOrEmpty(Debt.ConceptCustom))
        {
            hasAnyError = true;
            Debt.AddError(nameof(Debt.ConceptCustom), "El campo es requerido");
        }
        // Exactly one of TotalMXN and TotalUSD must be non-zero, and above 0. Both errors are
        // attached to TotalMXN.
        if (Debt.TotalMXN <= 0 && Debt.TotalUSD <= 0)
        {
            hasAnyError = true;
            Debt.AddError(nameof(Debt.TotalMXN), "El campo debe ser mayor a 0.");
        }
        else if (Debt.TotalMXN != 0 && Debt.TotalUSD != 0)
        {
            hasAnyError = true;
            Debt.AddError(nameof(Debt.TotalMXN), "Solo un campo debe ser mayor a 0.");
        }

        return !hasAnyError;
    }
    #endregion

    #region property changed
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void Dispose()
    {
    }
    #endregion
}
