/*
 * Hosts the lot-debt control page for one wallet. The constructor closes the first open wallets
 * window and loads the XAML. The caller sets the three id properties after construction, and
 * MainWindow_Loaded reads them to build the page and its view model, then navigates the frame
 * there. The back button opens a new wallets window with the same ids. The wheel handler passes
 * grid scrolling up to the parent element.
 */
using BrataVan.Pages;
using BrataVan.ViewModel.Finance;
using BrataVan.ViewModel.Ghatering;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrataVan;
/// <summary>
/// Lógica de interacción para FIN_FrmCostoGeneral.xaml
/// </summary>
public partial class FIN_FrmCostoGeneral : Window
{
    public FIN_FrmCostoGeneral()
    {
        foreach (Window window in Application.Current.Windows)
        {
            if (window is FIN_FrmWallets) // Verifica si la ventana actual es la de carteras
            {
                window.Close(); // Cierra la ventana
                break; // Termina el bucle
            }
        }
        InitializeComponent();
        Loaded += MainWindow_Loaded;
    }

    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {

        // This runs on Loaded rather than in the constructor because the id properties are still 0
        // during construction.
        FIN_PageCtrlLotesDebt _ctrlLotesDebt = new FIN_PageCtrlLotesDebt();
        _ctrlLotesDebt._IdUsuario = _IdUsuario;
        _ctrlLotesDebt._IdCompany = _IdCompany;
        _ctrlLotesDebt._WalletID = _WalletID;

        // The view model takes the wallet id first and the user id second.
        CtrlLotesDebtViewModel cpp = new CtrlLotesDebtViewModel(_WalletID,_IdUsuario);
        _ctrlLotesDebt.DataContext = cpp;
        FrameDeterminations.Navigate(_ctrlLotesDebt);

    }


    public int _IdCompany { get; set; }
    public int _WalletID { get; set; }
    public int _IdUsuario { get; set; }

    private void dgLotes_Sorting(object sender, DataGridSortingEventArgs e)
    {

    }

    private void dgDeterminaciones_Sorting(object sender, DataGridSortingEventArgs e)
    {

    }

    private void btnDetails_Click(object sender, RoutedEventArgs e)
    {


    }

    // Botón Atrás
    private void BackButton_Click(object sender, RoutedEventArgs e)
    {
        // This opens a new wallets window, but this handler does not close the current one.
        FIN_FrmWallets wallet = new FIN_FrmWallets();
        wallet._IdCompany = _IdCompany;
        wallet._IdUsuario = _IdUsuario;
        wallet.DataContext = new WalletViewModel(_IdCompany, _IdUsuario);
        wallet.Show();
    }



    private void dgLotes_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // The event is marked handled so the grid does not scroll itself. A copy is then raised on
        // the grid's parent so an enclosing scroller moves the whole view. If Parent is not a
        // UIElement, the wheel input is simply consumed.
        if (!e.Handled)
        {
            e.Handled = true;
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            var parent = ((System.Windows.Controls.Control)sender).Parent as UIElement;
            parent?.RaiseEvent(eventArg);
        }
    }
}
