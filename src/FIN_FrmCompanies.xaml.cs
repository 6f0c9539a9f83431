/*
 * Shows a user's companies and opens the window chosen by each button. The constructor closes the
 * first open wallets, login or XML-upload window it finds, sets a CompanyViewModel for the user id
 * and then loads the XAML. Window_Loaded fills the side-menu and title-bar frames with pages built
 * from the same user id. Each click handler creates a new window, hands it the user id and, for
 * wallets, the company id read from the button's Tag, then shows it without closing this one.
 */
using BrataVan.Helpers;
using BrataVan.Pages;
using BrataVan.ViewModel.Finance;
using BrataVan.ViewModel.Shared;
using Logic.Managers.Auth;
using System;
using System.Windows;
using System.Windows.Controls;
using Logic.Managers;
namespace BrataVan;
/// <summary>
/// Lógica de interacción para FIN_FrmCompanies.xaml
/// </summary>
public partial class FIN_FrmCompanies : Window
{
    /// <summary>
    /// Assigned once by the constructor and passed on to every window and page opened from here.
    /// </summary>
    public int _IdUsuario { get; set; }
    public FIN_FrmCompanies(int idUsuario)
    {
        _IdUsuario = idUsuario;

        // Only the first matching window is closed, because the loop stops at the first match.
        foreach (Window window in Application.Current.Windows)
        {
            if (window is FIN_FrmWallets || window is AUT_Login || window is FIN_FrmUploadXml)
            {
                window.Close(); // Cierra la ventana
                break; // Termina el bucle
            }
        }

        // The DataContext is assigned before InitializeComponent, so bindings created while the
        // XAML loads already find the view model.
        DataContext = new CompanyViewModel(_IdUsuario);
        InitializeComponent();


        Loaded += MainWindow_Loaded;
    }

    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {

    }


    private void Button_Click(object sender, RoutedEventArgs e)
    {
        var clickedButton = sender as System.Windows.Controls.Button;
        // Both buttons of each company carry its Id_Empresa in Tag and are enabled only when the
        // user's roles enable that company.
        var tagValue = Convert.ToInt32(clickedButton.Tag); // Obtiene el valor del Tag

        // The ids are set as properties after construction, so the wallets window's own
        // constructor cannot see them.
        FIN_FrmWallets frmWallets = new FIN_FrmWallets();
        WalletViewModel wallet = new WalletViewModel(tagValue, _IdUsuario);
        frmWallets.DataContext = wallet;
        frmWallets._IdUsuario = _IdUsuario;
        frmWallets._IdCompany = tagValue;
        frmWallets.Show();

    }

    private void UploadXml_Click(object sender, RoutedEventArgs e)
    {
        BrataVan.FIN_FrmUploadXml newS = new FIN_FrmUploadXml();
        Logic.Managers.FIN_XmlManager ProviderPayManager = new Logic.Managers.FIN_XmlManager();
        // The grid and the company list each get their own view model, and the CompanyViewModel is
        // built with 0 instead of this user's id.
        newS.dgFacturas.DataContext = new BrataVan.ViewModel.Finance.XmlViewModel();
        newS.icCompanies.DataContext = new BrataVan.ViewModel.Shared.CompanyViewModel(0);
        newS.Show();
    }

    private void DownloadCashFlowReport_Click(object sender, RoutedEventArgs e)
    {
        ExcelFlujoEfectivoHelper.ExportCashFlow();
    }

    private void Providers_Click(object sender, RoutedEventArgs e)
    {
        // Proveedores - botton listado
        BrataVan.FIN_FrmProviders frm = new FIN_FrmProviders();
        // One ProviderViewModel instance is shared by the grid, the pager and the panel, so all
        // three reflect the same state.
        BrataVan.ViewModel.Finance.ProviderViewModel ps = new BrataVan.ViewModel.Finance.ProviderViewModel(_IdUsuario, 0);
        frm.dgProviders.DataContext = ps;
        frm.Pagination.DataContext = ps;
        frm.stProviders.DataContext = ps;
        frm.Show();


    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // Both pages need the user id. The title bar also takes this window and the heading text.
        SideMenu.Navigate(new UTIL_PageSideMenu(_IdUsuario));
        TitleBar.Navigate(new UTIL_PageTitleBar(this, _IdUsuario, "LIQUIDEZ & FLUJO"));

    }


}
