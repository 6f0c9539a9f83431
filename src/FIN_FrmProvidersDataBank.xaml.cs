/*
 * Edits providers' bank names and references in a grid. Each text-box edit is copied onto the
 * row's record by column header and saved through the view model held as DataContext.
 */
using BrataVan.ViewModel.Finance;
using Logic.Models.Finance;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan;

/// <summary>
/// Interaction logic for FIN_FrmProvidersDataBank.xaml
/// </summary>
public partial class FIN_FrmProvidersDataBank : Window
{
    public FIN_FrmProvidersDataBank()
    {
        InitializeComponent();
    }

    private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
        if (e.Row.Item is not ProviderDataBank record)
            return;

        if (DataContext is not UTIL_ProvidersDataBankViewModel vm)
            return;

        var header = e.Column.Header;

        // Only text-box editors are handled, and vm.Update runs for any text column, whether or
        // not its header matches one below.
        if (e.EditingElement is TextBox txt)
        {
            var value = txt.Text;

            if (header.Equals("Referencia USD"))
                record.ClabeUSD = value;

            if (header.Equals("Referencia MXN"))
                record.ClabeMXN = value;

            if (header.Equals("Banco USD"))
                record.BankNameUSD = value;

            if (header.Equals("Banco MXN"))
                record.BankNameMXN = value;

            vm.Update(record);
        }
    }
}
