/*
 * Lists one wallet's providers in a paged, searchable grid and saves edits made in it. SeedData
 * loads the full list from the manager into _allItems. PageLoad filters that list by the search
 * text, recounts the pages and puts only the current page into Providers, which is what the view
 * binds to. Paging, searching and page size changes all end in PageLoad. Deleting a provider and
 * closing the bank-data dialog first reload the list from the store. Save writes the changed rows
 * of the current page back through the same manager, inserting new rows and updating existing
 * ones.
 */
using Logic.Managers.Util;
using Logic.Models.Util;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BrataVan.Helpers;
using HandyControl.Controls;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BrataVan.ViewModel.Finance;

public class ProviderViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// A single manager instance serves every operation. After each call the code reads its
    /// Success, Message, DataList or InsertedId before making the next call.
    /// </summary>
    private UTIL_ProviderManager _ProviderManager = new UTIL_ProviderManager();
    public int _IdUsuario { get; set; }
    /// <summary>
    /// Passed to GetAllBy when loading. It defaults to 0 when the constructor gets no wallet.
    /// </summary>
    public int _WalletID { get; set; }

    /// <summary>
    /// Holds the full, unpaged list. Providers only ever holds a slice of it, rebuilt by PageLoad.
    /// </summary>
    private List<UTIL_Provider> _allItems;
    private string _searchText = string.Empty;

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
    /// <summary>
    /// Checks only the rows in Providers, which holds the current page. Unsaved changes on other
    /// pages are not counted.
    /// </summary>
    public bool IsDirty
    {
        get { return Providers.Where(p => p.HasChange).ToList().Count > 0; }
    }
    public string SearchText
    {
        get { return _searchText; }
        set { _searchText = value; OnPropertyChanged(nameof(SearchText)); }
    }

    public List<int> PageSizes { get; set; } = new List<int> { 10, 20, 50, 100 };

    private int _pageSize = 10;
    private int _currentPage = 1;
    private int _totalPages;
    /// <summary>
    /// Every assignment through this setter reloads the grid, including the ++ and -- in
    /// GoToNextPage and GoToPreviousPage.
    /// </summary>
    public int CurrentPage
    {
        get => _currentPage;
        set
        {
            _currentPage = value;
            OnPropertyChanged(nameof(CurrentPage));
            PageLoad();
        }
    }
    public int TotalPages
    {
        get => _totalPages;
        set
        {
            _totalPages = value;
            OnPropertyChanged(nameof(TotalPages));
        }
    }
    public int PageSize
    {
        get { return _pageSize; }
        set
        {
            if (_pageSize != value)
            {
                _pageSize = value;
                OnPropertyChanged(nameof(PageSize));
                // Going back to page 1 keeps the index inside the new page count. For example, 60
                // rows at size 100 make a single page, so page 5 would show nothing.
                CurrentPage = 1; // Reset to first page
                PageLoad();
            }
        }
    }

    public ICommand GoToNextPageCommand { get; }
    public ICommand GoToPreviousPageCommand { get; }
    public ICommand DeleteCommand { get; private set; }
    public ICommand AddCommand { get; private set; }
    public ICommand SaveCommand { get; private set; }
    public ICommand SearchCommand { get; }
    public ICommand DataBankCommand { get; }

    #region Constructor
    public ProviderViewModel(int idUsuario, int walletID = 0)
    {
        // The canExecute lambdas read CurrentPage and TotalPages, so the buttons disable at either
        // end of the page range.
        GoToNextPageCommand = new RelayCommandHelper(GoToNextPage, () => CurrentPage < TotalPages);
        GoToPreviousPageCommand = new RelayCommandHelper(GoToPreviousPage, () => CurrentPage > 1);
        DeleteCommand = new RelayCommandHelper<UTIL_Provider>(Delete);
        AddCommand = new RelayCommandHelper(AddRow);
        SaveCommand = new RelayCommandHelper(Save);
        SearchCommand = new RelayCommandHelper(Search);
        DataBankCommand = new RelayCommandHelper<UTIL_Provider>(OpendDataBank);

        _IdUsuario = idUsuario;
        _WalletID = walletID;

        SeedData();
        PageLoad();
    }
    private void Search()
    {
        // Sets the field directly because the CurrentPage setter would already call PageLoad. The
        // explicit notification keeps the pager display in sync, and the load happens only once.
        _currentPage = 1;
        OnPropertyChanged(nameof(CurrentPage));
        PageLoad();
    }
    #endregion

    #region Methods
    private void SeedData()
    {
        try
        {
            _ProviderManager.GetAllBy(_WalletID);

            if (!_ProviderManager.Success)
            {
                HandyControl.Controls.MessageBox.Show(_ProviderManager.Message);
                // On failure _allItems keeps its previous value, or is an empty list on the first
                // load, so the grid stays empty. On an exception it becomes an empty list instead.
                _allItems ??= new List<UTIL_Provider>();
                return;
            }

            _allItems = _ProviderManager.DataList;
        }
        catch (Exception ex)
        {
            _allItems = new List<UTIL_Provider>();
            System.Windows.MessageBox.Show(ex.Message);
        }
    }
    private void PageLoad()
    {
        // Guards against a load before SeedData has assigned the list.
        if (_allItems == null) return;

        List<UTIL_Provider> allItems;
        if (!string.IsNullOrEmpty(_searchText))
        {
            // ProviderName, Address and Description match on a case-insensitive substring.
            // ConceptCustom must match the whole text. Filtered results keep the manager's order,
            // while the unfiltered list is sorted by Provider_ID, newest first.
            allItems = _allItems.Where(item => item.ProviderName?.ToLower().Contains(_searchText.ToLower()) == true ||
                item.ConceptCustom?.ToLower().Equals(_searchText.ToLower()) == true ||
                item.Address?.ToLower().Contains(_searchText.ToLower()) == true ||
                item.Description?.ToLower().Contains(_searchText.ToLower()) == true).ToList();
        }
        else
        {
            allItems = _allItems.OrderByDescending(i => i.Provider_ID).ToList();
        }

        // The page count comes from the filtered list, so a narrow search shrinks TotalPages.
        CalculateTotalPages(allItems.Count());

        // Skips the rows of earlier pages. With page 3 and size 10, it skips 20 rows and takes up
        // to 10, so 23 matches show rows 21 to 23.
        Providers = new ObservableCollection<UTIL_Provider>(allItems.Skip((_currentPage - 1) * _pageSize).Take(_pageSize));
    }
    /// <summary>
    /// The blank row has Provider_ID 0 and exists only in Providers. Until Save adds it to
    /// _allItems, any PageLoad from paging or searching rebuilds the page without it.
    /// </summary>
    private void AddRow()
    {
        Providers.Add(new UTIL_Provider());
    }
    private void Delete(UTIL_Provider provider)
    {
        // A row with a positive id is disabled in the store after confirmation. An unsaved row
        // with id 0 is just dropped from the page, and other ids do nothing.
        if (provider is not null && provider.Provider_ID > 0)
        {
            var result = System.Windows.MessageBox.Show($"¿Estas seguro de borrar este proveedor {provider.Provider_ID}?", "Confirmar borrado",
                       MessageBoxButton.YesNo,
                       MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                _ProviderManager.Disable(provider.Provider_ID, _IdUsuario);

                if (_ProviderManager.Success)
                {
                    HandyControl.Controls.MessageBox.Show("El registro se eliminó correctamente", "-", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Removes the row locally before reloading, so the grid omits it even if the
                    // reload fails and _allItems keeps its old contents.
                    _allItems.Remove(provider);
                    SeedData();
                    PageLoad();
                }
                else
                {
                    HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {_ProviderManager.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        else if (provider is not null && provider.Provider_ID == 0)
        {
            Providers.Remove(provider);
        }
    }
    private void OpendDataBank(UTIL_Provider provider)
    {
        // ShowDialog blocks until the bank-data window closes. The Closed handler then reloads the
        // list so the grid reflects what the dialog stored.
        var viewModel = new UTIL_ProvidersDataBankViewModel(provider.Provider_ID, _WalletID, _IdUsuario);
        var window = new FIN_FrmProvidersDataBank
        {
            DataContext = viewModel
        };
        window.Closed += ProviderDataBank_Closed;
        window.ShowDialog();
    }
    private void ProviderDataBank_Closed(object sender, EventArgs e)
    {
        SeedData();
        PageLoad();
    }
    private void AddBookMark(UTIL_Provider provider)
    {
        if (provider != null && provider.Provider_ID > 0)
        {
            _ProviderManager.Update(provider);
            if (_ProviderManager.Success)
            {
                SeedData();
                PageLoad();
            }
            else
            {
                HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {_ProviderManager.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
    private void Save()
    {
        try
        {
            var errorCount = 0;
            // ToList snapshots the changed rows first. Rows whose save fails keep HasChange, so a
            // later Save tries them again.
            foreach (UTIL_Provider provider in Providers.Where(p => p.HasChange is true).ToList())
            {
                provider.ClearAllErrors();
                if (provider.Provider_ID > 0)
                {
                    provider.IdUserModified = _IdUsuario;
                    _ProviderManager.Update(provider);

                    if (!_ProviderManager.Success)
                    {
                        // Failures are shown as a validation error on the row's ProviderName cell,
                        // not in a message box.
                        provider.AddError(nameof(provider.ProviderName), _ProviderManager.Message);
                        errorCount++;
                    }
                    else
                    {
                        provider.Provider_ID = _ProviderManager.InsertedId;
                        provider.HasChange = false;
                    }
                }
                else if (provider.Provider_ID == 0)
                {
                    provider.IdUserCreated = _IdUsuario;
                    _ProviderManager.Insert(provider);

                    if (!_ProviderManager.Success)
                    {
                        provider.AddError(nameof(provider.ProviderName), _ProviderManager.Message);
                        errorCount++;
                    }
                    else
                    {
                        provider.Provider_ID = _ProviderManager.InsertedId;
                        provider.HasChange = false;
                        // Adds the inserted row to the full list so it survives the next PageLoad.
                        _allItems.Add(provider);
                    }
                }
            }
            // The confirmation also appears when no row had changes, since errorCount stays 0.
            if (errorCount == 0)
            {
                HandyControl.Controls.MessageBox.Show("Los cambios se guardaron correctamente.", "Guardaron", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        catch (Exception ex)
        {
            HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
    public void GoToNextPage()
    {
        if (CurrentPage < TotalPages)
            CurrentPage++;
    }
    public void GoToPreviousPage()
    {
        if (CurrentPage > 1)
            CurrentPage--;
    }
    private void CalculateTotalPages(int itemCount)
    {
        // Rounds up so a partial page counts. For example, 23 rows at size 10 give 2.3, which
        // becomes 3 pages. An empty list gives 0 pages, which disables both pager commands.
        TotalPages = (int)Math.Ceiling((double)itemCount / _pageSize);
    }
    #endregion

    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
