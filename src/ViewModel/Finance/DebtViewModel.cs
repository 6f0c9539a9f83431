using BrataVan.Helpers;
using BrataVan.Middleware;
using Logic.Managers;
using Logic.Models;
using Logic.Models.Finance;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BrataVan.ViewModel.Finance;

/// <summary>
/// The open debts of a wallet for the debts window, with the wallet and its current payment
/// period. It reloads when a screen publishes an EventComms for "DebtViewModel" (a period change)
/// or the string "ReloadSave" (a new debt or a payment).
/// </summary>
public class DebtViewModel : INotifyPropertyChanged, IDisposable
{
    private readonly EventAggregatorHelper _eventAggregator = new();

    public int _WalletID { get; set; }

    public Wallet Wallet { get; set; }

    public PeriodPayment Period { get; set; }

    private ObservableCollection<Debt> _debts;
    public ObservableCollection<Debt> Debts
    {
        get => _debts;
        set { _debts = value; OnPropertyChanged(nameof(Debts)); }
    }

    public DebtViewModel(int walletId)
    {
        _WalletID = walletId;
        Wallet = new FIN_WalletManager().Get(walletId);
        SeedData();
        _eventAggregator.Subscribe<EventComms>(OnEventComms);
        _eventAggregator.Subscribe<string>(OnMessage);
    }

    public void SeedData()
    {
        Period = GetActualPeriod(_WalletID);
        var debtManager = new FIN_DebtManager();
        Debts = new ObservableCollection<Debt>(debtManager.GetAllBy_v2(_WalletID));
        if (!debtManager.Success)
            ShowError(debtManager.Message);
    }

    /// <summary>The period flagged as current among the wallet's periods; null when it has none.</summary>
    public static PeriodPayment GetActualPeriod(int walletId)
    {
        var periodManager = new FIN_PeriodPaymentManager();
        periodManager.GetAllBy(walletId);
        return periodManager.DataList.FirstOrDefault(p => p.IsActual);
    }

    private void OnEventComms(EventComms eventComms)
    {
        if (eventComms.To == nameof(DebtViewModel))
            SeedData();
    }

    private void OnMessage(string message)
    {
        if (message == "ReloadSave")
            SeedData();
    }

    internal static void ShowError(string message)
    {
        HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {message}", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
    }

    public void Dispose()
    {
        _eventAggregator.Unsubscribe<EventComms>(OnEventComms);
        _eventAggregator.Unsubscribe<string>(OnMessage);
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
