/*
 * Edits the bank accounts of one provider within one wallet, in the dialog opened from the
 * provider list. SeedData fetches the rows for that provider and wallet into
 * _allProviderDataBanks. PageLoad then copies them into ProvidersDataBank and resets
 * SelectedProvider to a blank form marked principal. Save validates the form, inserts it when its
 * id is 0 and hands it to Update when the id is positive. An insert, a delete, and an update that
 * leaves more than one row marked principal all reload the list from the store.
 */
using BrataVan.Helpers;
using Logic.Managers.Finance;
using Logic.Models.Finance;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using System.Linq;

namespace BrataVan.ViewModel.Finance;

public class UTIL_ProvidersDataBankViewModel : INotifyPropertyChanged
{
    public int _ProviderId { get; set; }
    public int _WalletId { get; set; }
    public int _IdUsuario { get; set; }

    /// <summary>
    /// Holds the last list loaded from the store. PageLoad rebuilds the bound collection from it.
    /// </summary>
    private List<ProviderDataBank> _allProviderDataBanks { get; set; }
    /// <summary>
    /// Holds the form being edited. It is either a blank new entry or a row chosen from the grid,
    /// and Save tells them apart by id_providerDataBank.
    /// </summary>
    private ProviderDataBank _selectedProvider;
    public ObservableCollection<ProviderDataBank> _providersDataBank;

    public ProviderDataBank SelectedProvider
    {
        get { return _selectedProvider; }
        set
        {
            _selectedProvider = value; OnPropertyChanged(nameof(SelectedProvider));
        }
    }
    public ObservableCollection<ProviderDataBank> ProvidersDataBank
    {
        get { return _providersDataBank; }
        set { _providersDataBank = value; OnPropertyChanged(nameof(ProvidersDataBank)); }
    }

    public ICommand SaveCommand { get; set; }
    public ICommand UpdateCommand { get; set; }
    public ICommand NewCommand { get; set; }
    public ICommand DeleteCommand { get; set; }

    public UTIL_ProviderDataBankManager providerDataBankManager = new UTIL_ProviderDataBankManager();

    public UTIL_ProvidersDataBankViewModel(int providerID, int walletId, int idUsuario)
    {
        _WalletId = walletId;
        _ProviderId = providerID;
        _IdUsuario = idUsuario;

        SaveCommand = new RelayCommandHelper(Save);
        UpdateCommand = new RelayCommandHelper<ProviderDataBank>(Update);
        DeleteCommand = new RelayCommandHelper<ProviderDataBank>(Delete);
        NewCommand = new RelayCommandHelper(NewItem);

        SeedData();
    }

    #region Methods
    public void PageLoad()
    {
        // Every reload discards whatever was in the form and starts a new entry marked principal.
        SelectedProvider = new ProviderDataBank();
        SelectedProvider.IsPrincipal = true;
        ProvidersDataBank = new ObservableCollection<ProviderDataBank>(_allProviderDataBanks);
    }
    public void SeedData()
    {
        providerDataBankManager.GetAllBy(_ProviderId, _WalletId);
        if (providerDataBankManager.Success)
        {
            _allProviderDataBanks = providerDataBankManager.DataList;
        }
        else
        {
            // On a failed load the previous rows stay; on the first load the list becomes empty.
            // PageLoad then always has a list to copy.
            _allProviderDataBanks ??= new List<ProviderDataBank>();
            HandyControl.Controls.Growl.Error("Error al cargar datos bancarios: " + providerDataBankManager.Message);
        }
        PageLoad();
    }
    private void Save()
    {
        var isValid = IsValid();
        if (!isValid) return;

        // An id of 0 means the form is a new entry, so it is copied into a fresh model tied to
        // this provider, wallet and user.
        if (SelectedProvider is not null && SelectedProvider.id_providerDataBank == 0)
        {
            var model = new ProviderDataBank
            {
                ClabeUSD = SelectedProvider.ClabeUSD,
                ClabeMXN = SelectedProvider.ClabeMXN,
                BankNameUSD = SelectedProvider.BankNameUSD,
                BankNameMXN = SelectedProvider.BankNameMXN,
                IsPrincipal = SelectedProvider.IsPrincipal,
                Referencia = "",
                Provider_ID = _ProviderId,
                Wallet_ID = _WalletId,
                IdUserCreated = _IdUsuario
            };

            providerDataBankManager.Insert(model);
            if (providerDataBankManager.Success)
            {
                // Clears the form before reloading, although SeedData's PageLoad also resets it.
                SelectedProvider = new ProviderDataBank();
                SelectedProvider.IsPrincipal = true;
                SeedData();
            }
            else HandyControl.Controls.MessageBox.Show("Error al guardar datos bancarios: " + providerDataBankManager.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        else if (SelectedProvider is not null && SelectedProvider.id_providerDataBank > 0)
        {
            Update(SelectedProvider);
        }
        else HandyControl.Controls.MessageBox.Show("Ocurrio un error, datos en nulo.", "", MessageBoxButton.OK, MessageBoxImage.Error);
    }

    /// <summary>
    /// Also bound directly to UpdateCommand, so a grid row can be saved without going through the
    /// validation in Save.
    /// </summary>
    public void Update(ProviderDataBank providerDataBank)
    {
        if (providerDataBank is not null)
        {
            providerDataBank.IdUserModified = _IdUsuario;
            providerDataBankManager.Update(providerDataBank);

            if (ProvidersDataBank is not null && ProvidersDataBank.Count() > 0)
            {
                // Counts principal flags in the displayed rows after the update. If more than one
                // row shows as principal, the list is reloaded so the grid reflects the flags
                // actually stored.
                if (ProvidersDataBank.Where(p => p.IsPrincipal == true).Count() > 1) //validamos que no hayan dos principales.
                {
                    SeedData();
                }
            }

            // The error is reported after any reload, so the grid may already have been refreshed
            // when the message appears.
            if (!providerDataBankManager.Success)
                HandyControl.Controls.MessageBox.Show("Error al guardar datos bancarios: " + providerDataBankManager.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        else
        {
            HandyControl.Controls.MessageBox.Show("No hay seleccionada ninguna fila.", "", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
    private void Delete(ProviderDataBank providerDataBank)
    {
        providerDataBankManager.Delete(providerDataBank.id_providerDataBank);
        if (providerDataBankManager.Success)
        {
            // Removes SelectedProvider rather than the deleted argument. SeedData on the next line
            // rebuilds the whole collection anyway.
            ProvidersDataBank.Remove(SelectedProvider);
            HandyControl.Controls.MessageBox.Show("Se eliminó correctamente...", "", MessageBoxButton.OK, MessageBoxImage.Information);
            SeedData();
        }
        else HandyControl.Controls.MessageBox.Show("Error al eliminar: " + providerDataBankManager.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
    }
    private void NewItem()
    {
        // Unlike PageLoad, this leaves IsPrincipal at its default on the new form.
        SelectedProvider = new ProviderDataBank();
    }

    private bool IsValid()
    {
        SelectedProvider.ClearAllErrors();
        bool hasAnyError = false;

        #region logica si al menos llenan un campo de referencia.
        // At least one CLABE must be given; when both are empty, both fields are flagged.
        if (string.IsNullOrEmpty(SelectedProvider.ClabeMXN) && string.IsNullOrEmpty(SelectedProvider.ClabeUSD))
        {
            hasAnyError = true;
            SelectedProvider.AddError(nameof(SelectedProvider.ClabeMXN), "Es obligatorio llenar al menos un campo de referencia.");
            SelectedProvider.AddError(nameof(SelectedProvider.ClabeUSD), "Es obligatorio llenar al menos un campo de referencia.");
        }

        #endregion

        #region Validaciones para forzar el llenado de algunos campos si se usa el otro.
        // Each currency's bank name and CLABE must be given together. For example, a ClabeMXN
        // without a BankNameMXN flags BankNameMXN, and a BankNameUSD without a ClabeUSD flags
        // ClabeUSD.
        if (string.IsNullOrEmpty(SelectedProvider.BankNameUSD) && !string.IsNullOrEmpty(SelectedProvider.ClabeUSD))
        {
            hasAnyError = true;
            SelectedProvider.AddError(nameof(SelectedProvider.BankNameUSD), "El campo es requerido.");
        }
        if (string.IsNullOrEmpty(SelectedProvider.BankNameMXN) && !string.IsNullOrEmpty(SelectedProvider.ClabeMXN))
        {
            hasAnyError = true;
            SelectedProvider.AddError(nameof(SelectedProvider.BankNameMXN), "El campo es requerido.");
        }
        if (!string.IsNullOrEmpty(SelectedProvider.BankNameUSD) && string.IsNullOrEmpty(SelectedProvider.ClabeUSD))
        {
            hasAnyError = true;
            SelectedProvider.AddError(nameof(SelectedProvider.ClabeUSD), "El campo es requerido.");
        }
        if (!string.IsNullOrEmpty(SelectedProvider.BankNameMXN) && string.IsNullOrEmpty(SelectedProvider.ClabeMXN))
        {
            hasAnyError = true;
            SelectedProvider.AddError(nameof(SelectedProvider.ClabeMXN), "El campo es requerido.");
        }
        #endregion

        return !hasAnyError;
    }
    #endregion

    #region Property Changed
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
