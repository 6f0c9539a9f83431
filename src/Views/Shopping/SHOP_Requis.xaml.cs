/*
 * Shows one invoice debt with its purchase list and the requisitions linked to it. Committed edits
 * in the apportionment grid are saved row by row, and a print button writes a requisition PDF.
 * Selecting a requisition loads its line items. Any line item whose purchase-list id also appears
 * in this debt's purchase list is painted orange. Several PreviewMouseWheel handlers pass the
 * wheel on to the parent element, so an outer container scrolls instead of the inner grid.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrataVan.Helpers;
using Logic.Managers.Finance;
using Logic.Managers.Shopping;
using Logic.Models;
using Logic.Models.Finance;
using Logic.Models.Shopping;
using MessageBox = System.Windows.MessageBox;

namespace BrataVan.Views.Shopping
{
    public partial class SHOP_Requis : Window
    {
        #region Properties

        public int _IdCompany { get; set; } = 0;
        public int _IdUsuario { get; set; } = 0;
        /// <summary>
        /// Mode 1 makes the purchase-list amount column read-only.
        /// </summary>
        public int _Mode { get; set; } = 0;

        private Debt? debtSelected { get; set; }

        private List<ListaCompraDetalles>? _ListaComprasDetalles { get; set; }

        /// <summary>
        /// One manager instance is reused for every apportionment save made in this window.
        /// </summary>
        private FIN_CtrlXmlApportionmentManager _ApportionmentManager = new FIN_CtrlXmlApportionmentManager();

        #endregion

        public SHOP_Requis(Debt debt, int idCompany, int idUsuario, int mode = 0)
        {
            // The debt and mode are stored before SeedData runs, because SeedData reads both of
            // them.
            debtSelected = debt;
            _IdCompany = idCompany;
            _IdUsuario = idUsuario;
            _Mode = mode;
            InitializeComponent();
            SeedData();

            _IdUsuario = idUsuario;
            _Mode = mode;
        }

        private void SeedData()
        {
            // Any currency other than "USD" selects index 0.
            cboMoneda.SelectedIndex = debtSelected.Moneda.Equals("USD") ? 1 : 0;

            txtFolio.Text = debtSelected.Folio;
            txtProveedor.Text = debtSelected.ProviderName;
            txtRfc.Text = debtSelected.RFC;
            txtConcepto.Text = debtSelected.PaymentConcept;
            // "C2" formats with the current culture's currency symbol and two decimals.
            txtTotalMXN.Text = debtSelected.TotalMXN.ToString("C2");
            txtTotalUSD.Text = debtSelected.TotalUSD.ToString("C2");

            var listaCompraManager = new SHOP_ListaCompraManager();
            // GetAllBy fills DataList and Success on the manager; the result is read through those
            // properties.
            listaCompraManager.GetAllBy(debtSelected.Xml_Id);

            if (listaCompraManager.Success)
            {
                _ListaComprasDetalles = listaCompraManager.DataList;
                dgListaCompra.ItemsSource = _ListaComprasDetalles;
                // The purchase list is kept in _ListaComprasDetalles so that dgPartidas_LoadingRow
                // can check line items against it later.
                cellMonto.IsReadOnly = _Mode == 1;
            }
            else
            {
                MessageBox.Show("Ocurrio un error al obtener la lista de compra." + listaCompraManager.Message);
            }

            var requisList = listaCompraManager.GetRequisition(debtSelected.Xml_Id);

            // Success is checked again here, after the GetRequisition call.
            if (listaCompraManager.Success)
            {
                dgRequisitions.ItemsSource = requisList;
            }
            else
            {
                MessageBox.Show("Ocurrio un error al obtener las requisiciones asociadas a esta factura." +
                                listaCompraManager.Message);
            }
        }

        /// <summary>
        /// Each committed cell edit saves its apportionment row straight away, with the edited value;
        /// a cancelled edit (Escape) saves nothing.
        /// </summary>
        private void dgApportionment_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // A cancelled edit stops here, so the row is neither changed nor saved.
            if (e.EditAction != DataGridEditAction.Commit)
                return;

            // Only rows that hold CtrlXmlApportionment objects are saved; any other row item is
            // ignored.
            if (e.Row.Item is not CtrlXmlApportionment data)
                return;

            // Only text-box editors are handled, because the edited value is read from
            // TextBox.Text.
            if (e.EditingElement is not TextBox tb)
                return;

            var editedValue = tb.Text;

            // Usa el nombre de la cabecera
            var header = e.Column.Header;
            // The column header decides the path. "Monto" is parsed by hand, and every other
            // column pushes the editor text through its binding into the row object.
            if (header.Equals("Monto"))
            {
                // Removes "$" and "," before parsing, so "$1,234.50" becomes 1234.5. If parsing
                // fails, the user is warned and nothing is stored.
                if (!double.TryParse(editedValue.Replace("$", "").Replace(",", ""), out var result))
                {
                    MessageBox.Show("El monto capturado no es un número válido.");
                    return;
                }
                data.Amount = result;
            }
            else
                tb.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            // Each save stamps the row with the debt's currency and Xml_Id and with the current
            // user, whichever column was edited.
            data.Moneda = debtSelected.Moneda;
            data.Xml_Id = debtSelected.Xml_Id;
            data.IdUserCreated = _IdUsuario;
            _ApportionmentManager.Update(data);

            if (!_ApportionmentManager.Success)
                MessageBox.Show("Ocurrio un error al guardar." + _ApportionmentManager.Message);
        }


        #region Eventos

        /// <summary>
        /// Marks the wheel event handled so the inner control does not scroll. It then raises a
        /// fresh bubbling MouseWheel event on the parent, so an enclosing scroll container scrolls.
        /// If the parent is not a UIElement, the wheel is simply consumed.
        /// </summary>
        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
                var parent = ((Control)sender).Parent as UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }

        private void dgRequisitions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, for example while the grid is being cleared, loads nothing.
            if (dgRequisitions != null && dgRequisitions.SelectedItem != null)
            {
                var requisicion = dgRequisitions.SelectedItem as Requisicion;
                if (requisicion != null)
                {
                    var manager = new SHOP_ListaCompraManager();
                    // Line items are fetched with the selected requisition's id_requi and replace
                    // the line-item grid's contents.
                    var requisPartidas = manager.GetRequisitionPartidas(requisicion.id_requi);

                    if (manager.Success)
                    {
                        dgPartidas.ItemsSource = requisPartidas;
                    }
                    else
                    {
                        MessageBox.Show("Ocurrio un error al obtener las requisiciones asociadas a esta factura." +
                                        manager.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Same wheel forwarding as UIElement_OnPreviewMouseWheel, for the requisitions grid.
        /// </summary>
        private void dgRequisitions_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
                var parent = ((Control)sender).Parent as UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Same wheel forwarding, for the line-item grid.
        /// </summary>
        private void dgPartidas_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
                var parent = ((Control)sender).Parent as UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Same wheel forwarding, for the requisitions group box.
        /// </summary>
        private void gbRequis_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
                var parent = ((Control)sender).Parent as UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }

        private void dgRequisitions_Loaded(object sender, RoutedEventArgs e)
        {
            if (dgRequisitions.Items.Count > 0)
            {
                // Selecting the first requisition raises SelectionChanged, which fills the
                // line-item grid without a click.
                dgRequisitions.SelectedIndex = 0;
            }
        }

        private void dgPartidas_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            var row = e.Row;
            if (row != null)
            {
                var data = ((RequisicionDetalle)row.Item);
                // A line item is highlighted when its id_ListaCompra appears in this debt's
                // purchase list. For example, with purchase-list ids 5 and 7, a line item with id
                // 7 turns dark orange and one with id 9 keeps its default background.
                if (_ListaComprasDetalles != null && _ListaComprasDetalles.Count() > 0 &&
                    _ListaComprasDetalles.Where(LC => LC.id_ListaCompra == data.id_ListaCompra).Count() > 0)
                {
                    row.Background = Brushes.DarkOrange;
                }
            }
        }

        #endregion

        private void btnPrintRequi_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // The print button's Tag holds its row's Requisicion.
            var requisition = (Requisicion)button.Tag;

            if (requisition == null) return;

            string idRequi = "";
            string segmento = "";
            string autgDate = "";
            string UnidadNegocio = "";
            string ObservacionSolicita = "";

            string firmaSolicitante = "";
            string firmaGerente = "";
            string firmaCompras = "";

            List<Dictionary<string, string>> productData = new List<Dictionary<string, string>>();

            string autSolicitante = "";
            string autGerente = "";
            string autCompras = "";

            // The stored procedure reads from the "ComprasConnection" connection string in the
            // application configuration.
            var strcnx = ConfigurationManager.ConnectionStrings["ComprasConnection"].ToString();
            using (SqlConnection cnx = new SqlConnection(strcnx))
            {
                cnx.Open();

                if (cnx.State == ConnectionState.Open)
                {
                    using (SqlCommand com = new SqlCommand("SHOP_GetPrintInfo", cnx))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        // The parameter is sent with the requisition id as an int, because Value
                        // is assigned after AddWithValue.
                        com.Parameters.AddWithValue("@id_requi", SqlDbType.Structured).Value = (int)requisition.id_requi;

                        try
                        {
                            using (var dr = com.ExecuteReader())
                            {
                                if (dr.HasRows)
                                {
                                    // Each result row adds one product entry. The header, signer
                                    // and signature fields are overwritten on each row, so the
                                    // last row's values are the ones printed.
                                    while (dr.Read())
                                    {
                                        idRequi = dr["id_requi"].ToString();
                                        segmento = dr["Segmento"].ToString();
                                        autgDate = dr["FechaAuth"].ToString();
                                        UnidadNegocio = dr["UnidadNegocio"].ToString();
                                        ObservacionSolicita = dr["observacion_solicita"].ToString();

                                        var productosRow = new Dictionary<string, string>
                                        {
                                            { "Quantity", (dr["Cantidad"].ToString()) },
                                            { "ProductName", (dr["Material"].ToString()) },
                                            { "UnidadMedida", (dr["UnidadMedida"].ToString()) },
                                            { "Motive", (dr["Motivo"].ToString()) },
                                        };

                                        autSolicitante = dr["Solicitante"].ToString();
                                        autGerente = dr["Gerente"].ToString();
                                        autCompras = dr["Compras"].ToString();

                                        firmaSolicitante = dr["FirmaSolicitante"].ToString();
                                        firmaGerente = dr["FirmaGerente"].ToString();
                                        firmaCompras = dr["FirmaCompras"].ToString();

                                        productData.Add(productosRow);
                                    }
                                }
                            }

                            // If the query returns no rows, every field stays an empty string and
                            // the product list stays empty, but a PDF is still written.
                            string folder = @"C:\requisitions";
                            // The file name carries the current local time in the format
                            // yyyy-MM-dd_HH-mm-ss.
                            string fullPath = System.IO.Path.Combine(folder, $"requisicion_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.pdf");


                            // The output folder is created on first use.
                            if (!Directory.Exists(folder))
                            {
                                Directory.CreateDirectory(folder);
                            }

                            // Create the PDF reporter for the requisition
                            var orderCreator = new PDFReporterHelper(idRequi, segmento, autgDate, UnidadNegocio, ObservacionSolicita, firmaSolicitante, firmaGerente, firmaCompras, productData, autSolicitante, autGerente, autCompras);
                            orderCreator.CreateRequi_PDF(fullPath);
                        }
                        catch (Exception ex)
                        {
                            // Failures while reading, creating the folder or building the PDF are
                            // reported here with the exception text.
                            MessageBox.Show("Ocurrio un error al imprimir la requisición." + ex.Message);
                        }
                    }
                }
            }
        }
    }
}
