/*
 * Loads a wallet's customer receivables once, in the constructor, and shows them a page at a time
 * through Customers. Setting SearchText or PageSize resets CurrentPage to 1, and every CurrentPage
 * assignment runs PageLoad, so each search, size or page change ends in a fresh filter and slice.
 * SortProducts reorders the full list and reloads at the current page.
 */
using BrataVan.Helpers;
using Logic.Managers;
using Logic.Managers.CONTPAQ;
using Logic.Models.CONTPAQ;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace BrataVan.ViewModel.Finance;

/// <summary>
/// The customer receivables of a national or international customer wallet (by its name, as
/// FIN_FrmWallets routes them), searched, sorted and paged in memory.
/// </summary>
public class CustomerDebtViewModel : INotifyPropertyChanged
{
    private List<ClientDebt> _allItems = new();
    private ObservableCollection<ClientDebt> _customers;
    public ObservableCollection<ClientDebt> Customers
    {
        get => _customers;
        set { _customers = value; OnPropertyChanged(nameof(Customers)); }
    }

    private string _searchText = string.Empty;
    public string SearchText
    {
        get => _searchText;
        set { _searchText = value ?? string.Empty; OnPropertyChanged(nameof(SearchText)); CurrentPage = 1; }
    }

    public List<int> PageSizes { get; set; } = new List<int> { 10, 20, 50, 100 };

    private int _pageSize = 10;
    public int PageSize
    {
        get => _pageSize;
        set { _pageSize = value; OnPropertyChanged(nameof(PageSize)); CurrentPage = 1; }
    }

    private int _currentPage = 1;
    public int CurrentPage
    {
        get => _currentPage;
        // Reloads on every assignment, even to the same page, which is how the SearchText and
        // PageSize setters refresh the grid.
        set { _currentPage = value; OnPropertyChanged(nameof(CurrentPage)); PageLoad(); }
    }

    private int _totalPages;
    public int TotalPages
    {
        get => _totalPages;
        set { _totalPages = value; OnPropertyChanged(nameof(TotalPages)); }
    }

    public ICommand GoToNextPageCommand { get; }
    public ICommand GoToPreviousPageCommand { get; }

    public CustomerDebtViewModel(int walletId, int idUsuario)
    {
        GoToNextPageCommand = new RelayCommandHelper(() => CurrentPage++, () => CurrentPage < TotalPages);
        GoToPreviousPageCommand = new RelayCommandHelper(() => CurrentPage--, () => CurrentPage > 1);
        var wallet = new FIN_WalletManager().Get(walletId);
        // The international set is chosen only when the name contains "Cartera internacional" in
        // that exact case. With no wallet found, the list stays empty.
        if (wallet != null)
            _allItems = GetClients(wallet.Id_Empresa, wallet.Name.Contains("Cartera internacional"));
        PageLoad();
    }

    /// <summary>
    /// The receivables set of a company in the accounting system (11, 13, 15, 17, as
    /// CompanyViewModel numbers them); no rows for a company without one. The exchange rate is
    /// passed as 0, since the rows carry no amount it would convert.
    /// </summary>
    public static List<ClientDebt> GetClients(int idCompany, bool international)
    {
        var reportIds = new Dictionary<int, int> { { 1, 11 }, { 2, 13 }, { 3, 15 }, { 7, 17 } };
        // Company 3, for instance, reads report 15. A company with no entry gets an empty list
        // without any query.
        return reportIds.TryGetValue(idCompany, out var reportId)
            ? new Contpaq_CustomerManager().GetCustomerIncomeDebt(reportId, international, 0)
            : new List<ClientDebt>();
    }

    public void SortProducts(string sortMemberPath, ListSortDirection direction)
    {
        // A sort column that is null, or is not a public ClientDebt property, leaves the order
        // unchanged.
        var property = typeof(ClientDebt).GetProperty(sortMemberPath ?? string.Empty);
        if (property == null) return;
        _allItems = direction == ListSortDirection.Ascending
            ? _allItems.OrderBy(c => property.GetValue(c)).ToList()
            : _allItems.OrderByDescending(c => property.GetValue(c)).ToList();
        PageLoad();
    }

    private void PageLoad()
    {
        // A row matches when SERVICETYPE contains the search text, ignoring case. A row with no
        // SERVICETYPE matches only while the search is empty.
        var items = _allItems.Where(c => c.SERVICETYPE?.Contains(_searchText, StringComparison.OrdinalIgnoreCase) ?? _searchText == string.Empty).ToList();
        // 23 matches at size 10 give 2.3, which rounds up to 3 pages; no matches give 0 pages.
        TotalPages = (int)Math.Ceiling((double)items.Count / _pageSize);
        // With those 23 matches, page 3 skips 20 rows and takes the last 3. A new collection is
        // raised each time.
        Customers = new ObservableCollection<ClientDebt>(items.Skip((_currentPage - 1) * _pageSize).Take(_pageSize));
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
