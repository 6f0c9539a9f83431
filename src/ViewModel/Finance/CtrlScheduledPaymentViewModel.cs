/*
 * Holds a wallet's scheduled payments for its current period. SeedData asks DebtViewModel for the
 * period and then loads that period's payments, and an event subscription repeats this when
 * another part of the app announces a change. With no current period the list is emptied instead
 * of queried. Dispose must be called to drop the subscription.
 */
using BrataVan.Helpers;
using BrataVan.Middleware;
using Logic.Managers;
using Logic.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BrataVan.ViewModel.Finance;

/// <summary>
/// The scheduled payments of a wallet's current period. It reloads on an EventComms for
/// "CtrlScheduledPaymentViewModel" (a payment was registered) and on a period change
/// ("PeriodLoad"), since the current period decides which payments are shown.
/// </summary>
public class CtrlScheduledPaymentViewModel : INotifyPropertyChanged, IDisposable
{
    private readonly EventAggregatorHelper _eventAggregator = new();

    public int _WalletID { get; set; }

    public PeriodPayment Period { get; set; }

    private ObservableCollection<CtrlScheduledPayment> _payments;
    public ObservableCollection<CtrlScheduledPayment> Payments
    {
        get => _payments;
        set { _payments = value; OnPropertyChanged(nameof(Payments)); }
    }

    public CtrlScheduledPaymentViewModel(int walletId)
    {
        _WalletID = walletId;
        SeedData();
        // The subscription comes after the first load, so the constructor has data without waiting
        // for an event.
        _eventAggregator.Subscribe<EventComms>(OnEventComms);
    }

    public void SeedData()
    {
        // Period is fetched again on every load, so a new period is picked up.
        Period = DebtViewModel.GetActualPeriod(_WalletID);
        if (Period == null)
        {
            Payments = new ObservableCollection<CtrlScheduledPayment>();
            return;
        }
        var paymentManager = new FIN_CtrlScheduledPaymentManager();
        // Payments are assigned before Success is checked, so a failed load still replaces the
        // list with what the manager returned.
        Payments = new ObservableCollection<CtrlScheduledPayment>(paymentManager.GetAllBy_v2(Period.PeriodPayment_ID, _WalletID));
        if (!paymentManager.Success)
            DebtViewModel.ShowError(paymentManager.Message);
    }

    private void OnEventComms(EventComms eventComms)
    {
        // Either condition is enough: a message addressed to this class, or a PeriodLoad message
        // to any class.
        if (eventComms.To == nameof(CtrlScheduledPaymentViewModel) || eventComms.Message == "PeriodLoad")
            SeedData();
    }

    public void Dispose()
    {
        _eventAggregator.Unsubscribe<EventComms>(OnEventComms);
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
