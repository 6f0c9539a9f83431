using LiveCharts;
using LiveCharts.Wpf;
using Logic.Managers;
using Logic.Models;
using Logic.Models.CONTPAQ;
using Logic.Models.Finance;
using System.Collections.ObjectModel;

namespace BrataVan.ViewModel.Finance;

/// <summary>
/// The wallets of a company for FIN_FrmWallets: the list, the wallet behind each group's buttons
/// (Proveedores, Proyectos, Fruta), a chart per group with the wallet's current debt and the
/// payments scheduled in its current period, and the customers' receivables.
/// </summary>
public class WalletViewModel
{
    public int _IdCompany { get; set; }
    public int _IdUsuario { get; set; }
    public string Title { get; set; }

    public ObservableCollection<Wallet> Wallets { get; set; }
    public int ProvidersWalletId { get; set; }
    public int ProjectsWalletId { get; set; }
    public int FruitWalletId { get; set; }
    public SeriesCollection ProvidersChart { get; set; }
    public SeriesCollection ProjectsChart { get; set; }
    public SeriesCollection FruitChart { get; set; }
    public List<CtrlScheduledPayment> ScheduledPayments { get; set; } = new();
    public List<ClientDebt> NacionalClients { get; set; }
    public List<ClientDebt> InternacionalClients { get; set; }

    public WalletViewModel(int idCompany, int idUsuario)
    {
        _IdCompany = idCompany;
        _IdUsuario = idUsuario;
        Title = $"Carteras {new FIN_CompanyManager().GetAllBy().FirstOrDefault(c => c.Id_Empresa == idCompany)?.Name}";

        Wallets = new ObservableCollection<Wallet>(new FIN_WalletManager().GetAllBy(idCompany));
        ProvidersWalletId = WalletId("Cartera proveedores");
        ProjectsWalletId = WalletId("Cartera proyectos");
        FruitWalletId = WalletId("Cartera fruta");
        ProvidersChart = CreateChart(ProvidersWalletId);
        ProjectsChart = CreateChart(ProjectsWalletId);
        FruitChart = CreateChart(FruitWalletId);

        NacionalClients = CustomerDebtViewModel.GetClients(idCompany, false);
        InternacionalClients = CustomerDebtViewModel.GetClients(idCompany, true);
    }

    private int WalletId(string name)
    {
        return Wallets.FirstOrDefault(w => w.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Wallet_ID ?? 0;
    }

    /// <summary>
    /// Current debt (what is still pending) and the current period's scheduled payments, in pesos
    /// and dollars; an empty chart when the company has no such wallet.
    /// </summary>
    private SeriesCollection CreateChart(int walletId)
    {
        if (walletId == 0) return new SeriesCollection();

        var debts = new FIN_DebtManager().GetAllBy_v2(walletId);
        var period = DebtViewModel.GetActualPeriod(walletId);
        var payments = period != null ? new FIN_CtrlScheduledPaymentManager().GetAllBy_v2(period.PeriodPayment_ID, walletId) : new List<CtrlScheduledPayment>();
        ScheduledPayments.AddRange(payments);

        return new SeriesCollection
        {
            new ColumnSeries { Title = "Deuda actual MXN", Values = new ChartValues<double> { debts.Sum(d => d.PendingMXN) } },
            new ColumnSeries { Title = "Deuda actual USD", Values = new ChartValues<double> { debts.Sum(d => d.PendingUSD) } },
            new ColumnSeries { Title = "Pagos programados MXN", Values = new ChartValues<double> { payments.Sum(p => p.TotalMXN) } },
            new ColumnSeries { Title = "Pagos programados USD", Values = new ChartValues<double> { payments.Sum(p => p.TotalUSD) } },
        };
    }
}
