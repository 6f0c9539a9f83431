/*
 * Window that shows a wallet's debts and scheduled payments, with each grid bound to its own view
 * model built from _WalletID on load. Its buttons open the related windows with the wallet and
 * user ids, and export balances or payments to Excel for the current period. Opening it closes a
 * FIN_FrmWallets window.
 */
using BrataVan.Helpers;
using BrataVan.ViewModel.Finance;
using BrataVan.Views.Shopping;
using Logic.Models;
using System.Windows;
using MessageBox = HandyControl.Controls.MessageBox;

namespace BrataVan;
/// <summary>
/// Lógica de interacción para FIN_FrmDebt.xaml
/// </summary>
public partial class FIN_FrmDebt : Window
{
    /// <summary>
    /// Set these before the window loads. Window_Loaded builds both view models from _WalletID, and
    /// the buttons pass these ids on.
    /// </summary>
    public int _IdCompany { get; set; }
    public int _WalletID { get; set; }
    public int _IdUsuario { get; set; }

    private DebtViewModel _debtViewModel;
    private CtrlScheduledPaymentViewModel _paymentViewModel;

    public FIN_FrmDebt()
    {
        Application.Current.Windows.OfType<FIN_FrmWallets>().FirstOrDefault()?.Close();
        InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        _debtViewModel = new DebtViewModel(_WalletID);
        _paymentViewModel = new CtrlScheduledPaymentViewModel(_WalletID);
        DataContext = _debtViewModel;
        // The payments grid gets its own DataContext so it binds to the payment view model while
        // the rest of the window binds to the debt view model.
        dgPayments.DataContext = _paymentViewModel;
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        // The null checks cover a window that closes before Window_Loaded has created the view
        // models.
        _debtViewModel?.Dispose();
        _paymentViewModel?.Dispose();
    }

    private void BackButton_Click(object sender, RoutedEventArgs e)
    {
        FIN_FrmWallets wallet = new FIN_FrmWallets();
        wallet._IdCompany = _IdCompany;
        wallet._IdUsuario = _IdUsuario;
        wallet.DataContext = new WalletViewModel(_IdCompany, _IdUsuario);
        wallet.Show();
    }

    private void btnNewDebt_Click(object sender, RoutedEventArgs e)
    {
        new FIN_FrmSaveDebt { _WalletID = _WalletID, _IdUsuario = _IdUsuario }.ShowDialog();
    }

    private void btnPeriods_Click(object sender, RoutedEventArgs e)
    {
        new FIN_FrmPeriodPayment { _WalletID = _WalletID, _IdUsuario = _IdUsuario }.Show();
    }

    private void btnPartialPayment_Click(object sender, RoutedEventArgs e)
    {
        // Every selected debt goes to the partial payment; if none is selected, nothing opens.
        var debts = dgDebts.SelectedItems.Cast<Debt>().ToList();
        if (debts.Count == 0) return;
        new FIN_FrmPartialPayment
        {
            DataContext = new PartialPaymentViewModel(debts) { _WalletID = _WalletID, _IdUsuario = _IdUsuario, _SelectedPeriod = _debtViewModel.Period }
        }.ShowDialog();
        // ShowDialog blocks, so SeedData runs only after the dialog closes.
        _debtViewModel.SeedData();
    }

    private void btnRequis_Click(object sender, RoutedEventArgs e)
    {
        // Uses only the single SelectedItem, and only when it is a Debt.
        if (dgDebts.SelectedItem is Debt debt)
            new SHOP_Requis(debt, _IdCompany, _IdUsuario).Show();
    }

    private void btnSaldos_Click(object sender, RoutedEventArgs e)
    {
        // This checks the debt view model's Period, while btnPagos checks the payment view
        // model's.
        if (_debtViewModel.Period == null)
        {
            MessageBox.Show("La cartera no tiene un periodo de pago actual.", "Información", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        // ToList hands the exporter snapshots of both collections. Any text it returns is shown;
        // null shows nothing.
        var message = ExcelFlujoEfectivoHelper.ExportSaldosExcel(_debtViewModel.Debts.ToList(), _paymentViewModel.Payments.ToList(), _debtViewModel.Wallet, _debtViewModel.Period);
        if (message != null)
            MessageBox.Show(message, "Información", MessageBoxButton.OK, MessageBoxImage.Information);
    }

    private void btnPagos_Click(object sender, RoutedEventArgs e)
    {
        if (_paymentViewModel.Period == null)
        {
            MessageBox.Show("La cartera no tiene un periodo de pago actual.", "Información", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        var message = ExcelFlujoEfectivoHelper.ExportPagosExcel(_paymentViewModel.Payments.ToList(), _paymentViewModel.Period, _debtViewModel.Wallet);
        if (message != null)
            MessageBox.Show(message, "Información", MessageBoxButton.OK, MessageBoxImage.Information);
    }
}
