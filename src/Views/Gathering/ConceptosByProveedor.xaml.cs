/*
 * Shows the commercial movements for a set of determined lots, grouped by provider, and can export
 * the same data to an Excel sheet. LoadProveedores queries the manager with the lot list kept from
 * the constructor. It turns the returned rows into one Proveedor per distinct code and name, each
 * holding its matching rows as MovProveedor items. SeedDataProviders builds a header and a
 * DataGrid per provider into gb_Proveedores. ExportToExcel_Click reloads the data and lays it out
 * down one worksheet before asking where to save it.
 */
using Logic.Managers.Acopio;
using Logic.Models.Acopio;
using Microsoft.Win32;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace BrataVan.Views.Gathering
{
    /// <summary>
    /// Interaction logic for ConceptosByProveedor.xaml
    /// </summary>
    public partial class ConceptosByProveedor : Window
    {
        /// <summary>
        /// Lot numbers used as the query filter; the constructor replaces this with the caller's
        /// list reference, so later changes the caller makes to that list affect every
        /// LoadProveedores call.
        /// </summary>
        private List<int> Lotes_Determinados = new List<int>();
        public ConceptosByProveedor(List<int> LotesDeterminados)
        {
            InitializeComponent();
            Lotes_Determinados = LotesDeterminados;
            // Panels are built once here; nothing clears gb_Proveedores, so calling
            // SeedDataProviders again would append a second copy of every provider.
            SeedDataProviders();
        }
        public void SeedDataProviders()
        {
            // Each call queries the database again through LoadProveedores; an empty result leaves
            // the container empty.
            var listProveedores = LoadProveedores();
            // Agrupar los datos por proveedor
            foreach (var proveedor in listProveedores)
            {
                // Crear un StackPanel para cada proveedor
                StackPanel panel = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(10)
                };

                StackPanel headerCode = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                };
                headerCode.Children.Add(new TextBlock { Text = "Proveedor: ", FontWeight = FontWeights.Bold });
                headerCode.Children.Add(new TextBlock { Text = proveedor.CodeProveedor, FontSize = 14 });
                panel.Children.Add(headerCode);

                StackPanel headerName = new StackPanel()
                {
                    Orientation = Orientation.Horizontal
                };
                headerName.Children.Add(new TextBlock { Text = "Nombre: ", FontWeight = FontWeights.Bold });
                headerName.Children.Add(new TextBlock { Text = proveedor.NameProveedor, FontSize = 14 });
                panel.Children.Add(headerName);

                // Crear un DataGrid para el proveedor
                DataGrid dataGrid = new DataGrid
                {
                    Background = new SolidColorBrush(Colors.White),
                    AutoGenerateColumns = false,
                    ItemsSource = proveedor.Lotes,
                    Margin = new Thickness(5)
                };
                // Columna de Fecha
                dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = "Fecha",
                    Binding = new Binding("Fecha") { StringFormat = "dd/MM/yyyy" }
                });

                // Columna de Lote
                dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = "Lote",
                    Binding = new Binding("Lote")
                });

                // Columna de Concepto
                dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = "Concepto",
                    Binding = new Binding("Concepto")
                });

                // Currency format "C" is used for amount and price, and "N2" (two decimals) for
                // kilos; the bound names must match MovProveedor properties or the cells stay
                // blank.
                dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = "Importe Total A Pagar",
                    Binding = new Binding("ImporteTotalAPagar") { StringFormat = "C" }
                });

                dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = "Precio X Kilo",
                    Binding = new Binding("PrecioPorKilo") { StringFormat = "C" }
                });
                dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = "Kilos Totales",
                    Binding = new Binding("KilosTotales") { StringFormat = "N2" }
                });
                // Añadir el DataGrid al StackPanel
                panel.Children.Add(dataGrid);

                // Añadir el StackPanel al contenedor principal
                this.gb_Proveedores.Children.Add(panel);
            }

        }

        /// <summary>
        /// Makes two passes over one table. Distinct on the anonymous type compares code and name
        /// by value, so a code listed with two different names yields two Proveedor entries. Lots
        /// are matched by code alone, so both of those entries get the same lots.
        /// </summary>
        public List<Proveedor> LoadProveedores()
        {

            ACO_DeterminacionWebManager manager = new ACO_DeterminacionWebManager();
            DataTable dtComer = manager.LoadDataComercial(Lotes_Determinados);
            // Field<T> casts directly, so a null in Fecha, Lote or any of the decimal columns
            // throws InvalidCastException; Saldo_Documento is what feeds ImporteTotalAPagar.
            var Listproveedors = dtComer.AsEnumerable()
                                        .Select(row => new
                                        {
                                            CodeProveedor = row.Field<string>("Codigo_Proveedor"),
                                            NameProveedor = row.Field<string>("Nombre")
                                        })
                                        .Distinct() // Eliminar proveedores duplicados
                                        .Select(proveedor => new Proveedor
                                        {
                                            CodeProveedor = proveedor.CodeProveedor,
                                            NameProveedor = proveedor.NameProveedor,
                                            Lotes = dtComer.AsEnumerable()
                                                            .Where(row => row.Field<string>("Codigo_Proveedor") == proveedor.CodeProveedor)
                                                            .Select(row => new MovProveedor
                                                            {
                                                                Fecha = row.Field<DateTime>("Fecha"),
                                                                Lote = row.Field<int>("Lote"),
                                                                Concepto = row.Field<string>("Concepto"),
                                                                ImporteTotalAPagar = row.Field<decimal>("Saldo_Documento"),
                                                                PrecioPorKilo = row.Field<decimal>("PrecioKilo"),
                                                                KilosTotales = row.Field<decimal>("KilosTotales")
                                                            })
                                                            .ToList()
                                        })
                                        .ToList();
            return Listproveedors;
        }
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                // Delta is negative when the wheel turns toward the user, so subtracting it
                // scrolls down; integer division by 3 turns a standard notch of 120 into an offset
                // step of 40.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta / 3);
                // Marking the tunnelling event handled keeps the nested DataGrids from consuming
                // the wheel, so the whole provider list scrolls even with the pointer over a grid.
                e.Handled = true;
            }
        }


        /// <summary>
        /// Reloads the data rather than reading the grids, then writes each provider as a header
        /// row followed by one row per lot in columns B to G.
        /// </summary>
        private void ExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // CHeaderProveedor keeps the first provider's code, and CBodyProveedor the current
            // code from the second provider on; a header is written whenever the two differ.
            string CHeaderProveedor = "";
            string CBodyProveedor = "";
            bool FirstGetCode = false;
            var listProveedores = LoadProveedores();

            // A license context has to be set before an ExcelPackage is created, otherwise the
            // constructor throws.
            ExcelPackage.LicenseContext = LicenseContext.Commercial;
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add("Comercial");

                int rowStart = 0;
                foreach (var proveedor in listProveedores)
                {
                    if (FirstGetCode == false)
                    {
                        CHeaderProveedor = proveedor.CodeProveedor;
                        FirstGetCode = true;
                    }
                    else
                    {
                       CBodyProveedor = proveedor.CodeProveedor;
                    }

                    // A later provider whose code equals the first provider's gets no header, and
                    // its lots continue directly under the previous rows. Example with two
                    // providers of two lots each, both getting headers: header rows 3 and 9, lots
                    // on rows 4-5 and 10-11, leaving rows 1-2 and 6-8 empty.
                    if (!CBodyProveedor.Equals(CHeaderProveedor))
                    {
                        rowStart = rowStart + 3;
                        worksheet.Cells[rowStart, 2].Value = proveedor.CodeProveedor;
                        worksheet.Cells[rowStart, 2].Style.Font.Bold = true;
                        worksheet.Cells[rowStart, 3].Value = proveedor.NameProveedor;
                        worksheet.Cells[rowStart, 3].Style.Font.Bold = true;
                        // The name spans C to G and wraps, so a long name does not depend on the
                        // width of column C alone.
                        worksheet.Cells[$"C{rowStart}:G{rowStart}"].Merge = true;
                        worksheet.Cells[rowStart, 3].Style.WrapText = true;
                    }

                    rowStart = rowStart + 1;
                    foreach (var lote in proveedor.Lotes)
                    {

                        // The date is written as text, so column B holds strings rather than Excel
                        // dates; lot number and amounts stay numeric.
                        worksheet.Cells[rowStart, 2].Value = lote.Fecha.ToString("dd/MM/yyyy");
                        worksheet.Cells[rowStart, 3].Value = lote.Lote;
                        worksheet.Cells[rowStart, 4].Value = lote.Concepto;
                        worksheet.Cells[rowStart, 5].Value = lote.ImporteTotalAPagar;
                        worksheet.Cells[rowStart, 6].Value = lote.PrecioPorKilo;
                        worksheet.Cells[rowStart, 7].Value  = lote.KilosTotales;
                        rowStart++;
                    }
                   
                }
                // Columns 5 to 7 are E, F and G, which hold the amount, the price per kilo and the
                // kilos, matching the grid's formats.
                worksheet.Column(5).Style.Numberformat.Format = "$#,##0.00";
                worksheet.Column(6).Style.Numberformat.Format = "$#,##0.00";
                worksheet.Column(7).Style.Numberformat.Format = "#,##0.00";
                // Dimension is null when no cell was written, which happens when there are no
                // providers, and then there is no range to autofit.
                if (worksheet.Dimension != null)
                {
                    worksheet.Cells[worksheet.Dimension.Address].AutoFitColumns();
                }

                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "Archivos de Excel (*.xlsx)|*.xlsx",
                    Title = "Guardar archivo Excel",
                    FileName = "Lotes Comercial.xlsx"
                };
                // Cancelling discards the workbook. On confirm the bytes are written to the chosen
                // file, replacing any existing file, and the file is opened with the application
                // associated with .xlsx.
                if (saveFileDialog.ShowDialog() == true)
                {
                    // Guardar el archivo Excel
                    System.IO.File.WriteAllBytes(saveFileDialog.FileName, package.GetAsByteArray());

                    // Abrir el archivo Excel después de guardarlo
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = saveFileDialog.FileName,
                        UseShellExecute = true // Esto abrirá el archivo con la aplicación predeterminada
                    });
                }
            }
        }

    }
}
