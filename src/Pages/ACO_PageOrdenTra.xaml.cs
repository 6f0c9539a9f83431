/*
 * Code-behind for a WPF page that lists procedure orders ("folios") for a date range, search text
 * and approval state, pages them in memory, and shows the runs ("corridas") of the selected order
 * in a second grid. SeedData loads every matching row into allOrdenes, PageLoad cuts the current
 * page into ordenes, and each handler then reassigns the grid's ItemsSource. Every action that
 * changes the data (search, delete, approve, toggling the approved checkbox) repeats SeedData,
 * PageLoad and rebinding in that order, and clears the runs grid. Selecting an order fills the
 * runs grid through SeedDataCorrida.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Logic.Managers.Acopio;
using Logic.Models.Acopio;
using System.Windows.Media;
using System.Diagnostics;
using Logic.Managers.Gathering;

namespace BrataVan.Pages
{
    public partial class ACO_PageOrdenTra : Page
    {
        public int _IdCompany { get; set; }
        public int _IdUsuario { get; set; }
        public int _WalletID { get; set; }
        public bool _Approved { get; set; }
        public int _SelectedFolio { get; set; }

        /// <summary>
        /// One-based page index. PageLoad uses it to compute the slice offset, and the navigation
        /// buttons keep it between 1 and TotalPages.
        /// </summary>
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
        public int PageSize { get; set; }

        /// <summary>
        /// allOrdenes holds every row from the last query; ordenes holds only the current page.
        /// PageLoad replaces ordenes with a new list each time, so the grid must be given the new
        /// list to refresh.
        /// </summary>
        List<OrdenTramite> allOrdenes = new List<OrdenTramite>();
        List<OrdenTramite> ordenes = new List<OrdenTramite>();
        List<Corrida> allCorridas = new List<Corrida>();
        List<Corrida> corridas = new List<Corrida>();

        ACO_DeterminacionWebManager DeterminacionWebManager = new ACO_DeterminacionWebManager();

        public ACO_PageOrdenTra(bool approved = false)
        {
            // Sets the filter before SeedData runs, so the first query already returns pending or
            // approved folios.
            _Approved = approved;

            // SeedData runs before InitializeComponent, so the date pickers and search box are
            // still null here. Its fallbacks (today minus 30 days, today, empty text) match the
            // values the pickers receive just below, so the first result agrees with the visible
            // filter.
            SeedData();

            InitializeComponent();

            txtdataGridTitle.Text = "Folios pendientes";
            txtdataGridTitle.Foreground = new SolidColorBrush(Colors.OrangeRed);
            txtdataGridTitleCorrida.Foreground = new SolidColorBrush(Colors.OrangeRed);

            dpFechaInicioOrdenTramite.SelectedDate = DateTime.Today.AddDays(-30);
            dpFechaFinOrdenTramite.SelectedDate = DateTime.Today;

            CurrentPage = 1;
            PageSize = 15;
            this.PageLoad();
            dgOrdenTramite.ItemsSource = ordenes;
        }

        public void SeedData()
        {
            // Any reload returns to the first page, so a shorter result cannot leave CurrentPage
            // past the end.
            CurrentPage = 1;

            DateTime today = DateTime.Today;
            var table = DeterminacionWebManager.GetOrdenTramite(dpFechaInicioOrdenTramite != null && dpFechaInicioOrdenTramite.SelectedDate.HasValue ? dpFechaInicioOrdenTramite.SelectedDate.Value : today.AddDays(-30), dpFechaFinOrdenTramite != null && dpFechaFinOrdenTramite.SelectedDate.HasValue ? dpFechaFinOrdenTramite.SelectedDate.Value : today, txtSearchOrdenTramite != null ? txtSearchOrdenTramite.Text : "", _Approved);

            // When the query returns no table, allOrdenes keeps its previous rows and the page
            // shows stale data rather than emptying.
            if (table != null)
            {
                allOrdenes = new List<OrdenTramite>();

                foreach (System.Data.DataRow row in table.Rows)
                {
                    var orden = new OrdenTramite();

                    orden.IdFolioTramite = row.Field<int>("Id_FolioTramite");
                    orden.Nombre = row.Field<string>("Nombre");
                    orden.Folio = row.Field<int>("Folio");
                    orden.Id_Usuario = row.Field<int>("Id_Usuario");
                    orden.Fecha = row.Field<DateTime>("Fecha");
                    orden.Estatus = row.Field<string>("Estatus");
                    orden.Telefono_Usuario = row.Field<string>("Telefono_Usuario");
                    // This column is read through ConvertToInt32 instead of Field<int>, because
                    // the provider may return it as either int or long.
                    orden.IsAprobado = ConvertToInt32(row["IsAprobado"]);
                    allOrdenes.Add(orden);
                }
            }
        }

        public void PageLoad()
        {
            if (allOrdenes != null)
            {
                // Rounds up so a partial last page counts. For example, 31 rows with PageSize 15
                // give ceil(2.07) = 3 pages, and page 3 is Skip(30).Take(15), one row. With no
                // rows TotalPages is 0, and the Next button will not move.
                this.TotalPages = (int)Math.Ceiling(allOrdenes.Count / (double)PageSize);
                this.txtTotalPages.Text = TotalPages.ToString();
            }
            this.txtCurrentPage.Text = CurrentPage.ToString();
            this.ordenes = new List<OrdenTramite>(allOrdenes.Skip((CurrentPage - 1) * PageSize).Take(PageSize));
        }

        /// <summary>
        /// Loads the runs of one folio and binds them directly to dgCorridas. If the query returns
        /// null, the grid keeps its previous rows.
        /// </summary>
        public void SeedDataCorrida(int folioCorte)
        {
            var table = DeterminacionWebManager.GetCorridasByFolio(folioCorte);

            if (table != null)
            {
                allCorridas = new List<Corrida>();

                foreach (System.Data.DataRow row in table.Rows)
                {
                    var cor = new Corrida();

                    cor.Folio_Corte = row.Field<string>("FolioCorte");
                    cor.Fecha_Corte = row.Field<DateTime>("Fecha_Corte");
                    cor.Nombre_Productor = row.Field<string>("Nombre_Productor");
                    cor.Huerto = row.Field<string>("Nombre_Huerto");
                    cor.Registro_Huerto = row.Field<string>("Registro_Huerto");
                    cor.Lote = row.Field<int>("Id_Palletizado");
                    cor.Fecha_Ingreso_Corrida = row.Field<DateTime>("Fecha_Lote_Corrida");
                    allCorridas.Add(cor);
                }
                dgCorridas.ItemsSource = allCorridas;
            }
        }

        /// <summary>
        /// Marks the wheel event handled and raises a fresh MouseWheelEvent on the grid's parent.
        /// This lets an enclosing scroll container scroll the page instead of the grid absorbing
        /// the wheel. If the parent is not a UIElement, the wheel is simply consumed.
        /// </summary>
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };

                if (((Control)sender).Parent is UIElement parent)
                    parent.RaiseEvent(eventArg);
            }
        }

        private void dgCorridas_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };

                if (((Control)sender).Parent is UIElement parent)
                    parent.RaiseEvent(eventArg);
            }
        }

        private void btnBefore_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPage > 1)
            {
                CurrentPage--;
                this.PageLoad();
                dgOrdenTramite.ItemsSource = ordenes;
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // The CurrentPage > 0 check together with TotalPages = 0 for an empty list stops
            // paging past the end or into an empty result.
            if (CurrentPage > 0 && CurrentPage < TotalPages)
            {
                CurrentPage++;
                this.PageLoad();
                dgOrdenTramite.ItemsSource = ordenes;
            }
        }

        private void btnSearchOrdenTramite_Click(object sender, RoutedEventArgs e)
        {
            SeedData();
            PageLoad();
            dgOrdenTramite.ItemsSource = ordenes;
        }

        private void btnDeleteOrdenTramite_Click(object sender, RoutedEventArgs e)
        {
            // The row's OrdenTramite is carried in the button's Tag by the grid template.
            var button = sender as Button;

            var item = (OrdenTramite)button.Tag;

            if (DeterminacionWebManager.DeleteOrdenTramite(item.IdFolioTramite))
            {
                MessageBox.Show("Orden Trámite Eliminada");
            }
            else
            {
                MessageBox.Show("Error al eliminar Trámite");
            }

            // Reloads whether or not the delete succeeded, then clears the runs grid because the
            // order they belonged to may be gone.
            SeedData();
            this.PageLoad();
            dgOrdenTramite.ItemsSource = ordenes;
            dgCorridas.ItemsSource = null;
        }

        private void btnSeeFile_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;

            var item = (OrdenTramite)button.Tag;

            string path = DeterminacionWebManager.GetRutaArchivoFolio(item.IdFolioTramite);

            // UseShellExecute lets the operating system open the stored path with its associated
            // application instead of running it as an executable.
            var startInfo = new ProcessStartInfo { FileName = path, UseShellExecute = true };
            Process.Start(startInfo);
        }

        private void btnDisapprove_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("In progress...");
            dgCorridas.ItemsSource = null;
        }

        private void btnApprove_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var item = (OrdenTramite)button.Tag;
            // The folio returned by UpdateLotesTable is needed by ApproveFolio, so these two calls
            // must stay in this order.
            var newFolio = DeterminacionWebManager.UpdateLotesTable(item.Folio);
            DeterminacionWebManager.ApproveFolio(item.IdFolioTramite, newFolio);

            // After approval, a notification record is queued for the order's user and phone
            // number, with Status 0.
            var notifyCtrl = new ACO_WebNotificationsManager();
            var notify = new Notify_SmsPagoProductores
            {
                Id_Usuario = item.Id_Usuario,
                Message = "Frutas del Valle te saluda: Estimado usuario ya puedes consultar el rendimiento de tus cortes desde la pagina. https://productores.example/",
                Phone_Dest = item.Telefono_Usuario,
                Status = 0
            };
            notifyCtrl.Insert(notify);

            // Reloads with the same filter; an approved folio then drops out of the pending list.
            SeedData();
            this.PageLoad();
            dgOrdenTramite.ItemsSource = ordenes;
            dgCorridas.ItemsSource = null;
        }

        private void dgOrdenTramite_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, for example after ItemsSource is
            // replaced, so the runs query is skipped then.
            var item = dgOrdenTramite.SelectedItem as OrdenTramite;
            if (item != null)
            {
                // The run query is keyed by Folio, not by IdFolioTramite.
                _SelectedFolio = item.Folio;
                SeedDataCorrida(item.Folio);
            }
        }

        /// <summary>
        /// Accepts only boxed int or long values. A long outside the int range makes
        /// Convert.ToInt32 throw OverflowException, and any other value, including DBNull, throws
        /// InvalidCastException, which aborts the whole SeedData load.
        /// </summary>
        private int ConvertToInt32(object value)
        {
            if (value is int intValue)
            {
                return intValue;
            }
            else if (value is long longValue)
            {
                return Convert.ToInt32(longValue);
            }
            else
            {
                throw new InvalidCastException("The value is not an integer type.");
            }
        }

        private void chkApproveFolios_Checked(object sender, RoutedEventArgs e)
        {
            // _Approved is the last filter argument of the query in SeedData, so toggling it
            // switches the list between approved and pending folios. The title text and colors
            // change to show which list is displayed.
            _Approved = true;
            txtdataGridTitle.Text = "Folios aprobados";
            txtdataGridTitle.Foreground = new SolidColorBrush(Colors.ForestGreen);
            txtdataGridTitleCorrida.Foreground = new SolidColorBrush(Colors.ForestGreen);
            SeedData();
            this.PageLoad();
            dgOrdenTramite.ItemsSource = ordenes;
            dgCorridas.ItemsSource = null;
        }

        private void chkApproveFolios_Unchecked(object sender, RoutedEventArgs e)
        {
            // Reverses the checked handler: pending folios, orange-red title colors, and a fresh
            // query starting on page 1.
            _Approved = false;
            txtdataGridTitle.Text = "Folios pendientes";
            txtdataGridTitle.Foreground = new SolidColorBrush(Colors.OrangeRed);
            txtdataGridTitleCorrida.Foreground = new SolidColorBrush(Colors.OrangeRed);
            SeedData();
            this.PageLoad();
            dgOrdenTramite.ItemsSource = ordenes;
            dgCorridas.ItemsSource = null;
        }

        private void dgCorridas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
