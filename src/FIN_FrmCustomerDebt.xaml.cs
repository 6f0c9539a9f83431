/*
 * Lists customer debts for one wallet. The constructor closes the first open wallets window, and
 * the caller assigns the ids afterwards. Column sorting is done by the view model instead of by
 * the grid. The details button opens a details window for the selected debt's document, carrying
 * the same ids.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrataVan.ViewModel.Finance;
using BrataVan.Pages;
using BrataVan.ViewModel;
using BrataVan.ViewModel.Ghatering;
using Logic.Models.CONTPAQ;

namespace BrataVan;
/// <summary>
/// Lógica de interacción para FIN_FrmCustomerDebt.xaml
/// </summary>
public partial class FIN_FrmCustomerDebt : Window
{
    public int _IdUsuario { get; set; }
    public int _WalletID { get; set; }
    public int _IdCompany { get; set; }
    public FIN_FrmCustomerDebt()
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
    }

    // Botón Atrás
    private void BackButton_Click(object sender, RoutedEventArgs e)
    {
        FIN_FrmWallets wallet = new FIN_FrmWallets();
        wallet._IdCompany = _IdCompany;
        wallet._IdUsuario = _IdUsuario;
        wallet.DataContext = new WalletViewModel(_IdCompany, _IdUsuario);
        wallet.Show();
    }


    /// <summary>
    /// Setting Handled stops the grid's built-in sort. A column that is unsorted or descending
    /// becomes ascending, and an ascending one becomes descending, so clicking the same column
    /// twice gives ascending and then descending.
    /// </summary>
    private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
    {
        e.Handled = true;
        var column = e.Column;
        ListSortDirection direction = (column.SortDirection != ListSortDirection.Ascending)
            ? ListSortDirection.Ascending
            : ListSortDirection.Descending;

        // The DataContext must be a CustomerDebtViewModel; any other object makes this cast throw
        // InvalidCastException.
        var viewModel = (CustomerDebtViewModel)DataContext;
        viewModel.SortProducts(column.SortMemberPath, direction);

        // Asegurarte de que el DataGrid sepa cuál es la dirección de ordenación actual
        e.Column.SortDirection = direction;
    }


    /// <summary>
    /// This works like the grid wheel forwarding in the cost window: it marks the event handled and
    /// re-raises it on the parent so the outer container scrolls.
    /// </summary>
    private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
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

    private void btnDetailsCustomer_Click(object sender, RoutedEventArgs e)
    {
        // With no selection, or when the selected row is not a ClientDebt, nothing happens.
        if (dgClientes.SelectedItem is not ClientDebt client) return;
        FIN_FrmCustomerDebtDetails details = new FIN_FrmCustomerDebtDetails();
        details._IdUsuario = _IdUsuario;
        details._WalletID = _WalletID;
        details._IdCompany = _IdCompany;
        details._IdDocumento = client.IdDocumento;
        details.Show();
    }
}
