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
/// (Proveedores, Proyectos, Fruta), the company's payments and debt chart, a chart per group with
/// the wallet's current debt and the payments scheduled in its current period, and the customers'
/// receivables.
/// </summary>
public class WalletViewModel
{
    public string Title { get; set; }

    public ObservableCollection<Wallet> Wallets { get; set; }
    public int ProvidersWalletId { get; set; }
    public int ProjectsWalletId { get; set; }
    public int FruitWalletId { get; set; }
    public SeriesCollection HistoryDebtChart { get; set; }
    public SeriesCollection ProvidersChart { get; set; }
    public SeriesCollection ProjectsChart { get; set; }
    public SeriesCollection FruitChart { get; set; }
    public List<CtrlScheduledPayment> ScheduledPayments { get; set; } = new();
    public List<ClientDebt> NacionalClients { get; set; }
    public List<ClientDebt> InternacionalClients { get; set; }

    public WalletViewModel(int idCompany, int idUsuario)
    {
        Title = $"Carteras {new FIN_CompanyManager().GetAllBy().FirstOrDefault(c => c.Id_Empresa == idCompany)?.Name}";

        Wallets = new ObservableCollection<Wallet>(new FIN_WalletManager().GetAllBy(idCompany));
        ProvidersWalletId = WalletId("Cartera proveedores");
        ProjectsWalletId = WalletId("Cartera proyectos");
        FruitWalletId = WalletId("Cartera fruta");
        CreateHistoryChart(idCompany);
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
    /// The company's chart as CompanyViewModel builds it: the weekly payments as lines and the
    /// current debt as a column on the last week.
    /// </summary>
    private void CreateHistoryChart(int idCompany)
    {
        var companyManager = new FIN_CompanyManager();
        var payments = companyManager.GetPayments().Where(c => c.Id_Empresa == idCompany).ToList();
        var debt = companyManager.GetActualDebt().FirstOrDefault(c => c.Id_Empresa == idCompany);
        var zeros = payments.Skip(1).Select(c => 0.0);

        HistoryDebtChart = new SeriesCollection
        {
            new LineSeries { Title = "Pagos MXN", Values = new ChartValues<double>(payments.Select(c => c.TotalMXN)) },
            new ColumnSeries { Title = "Deuda actual MXN", Values = new ChartValues<double>(zeros.Append(debt?.TotalMXN ?? 0)) },
            new LineSeries { Title = "Pagos USD", Values = new ChartValues<double>(payments.Select(c => c.TotalUSD)) },
            new ColumnSeries { Title = "Deuda actual USD", Values = new ChartValues<double>(zeros.Append(debt?.TotalUSD ?? 0)) },
        };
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
