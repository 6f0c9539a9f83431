/*
 * Lists a wallet's beneficiary determinations in a grid and acts on the selected row. Most buttons
 * read that row's CtrlLotesDebt_Id and open a dialog for incidents, producer discounts, files,
 * tickets or commercial concepts, or export a PDF, while the orders button navigates an embedded
 * frame. SelectedDetermination is the guard the row-based buttons share. The wallet and company
 * ids are properties set after construction and read only on load or on a click, so they must be
 * in place before the page is shown.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrataVan.Helpers;
using BrataVan.Pages.Gathering;
using BrataVan.Views.Finance;
using BrataVan.Views.Gathering;
using Logic.Managers.Acopio;
using Logic.Managers.Produccion;

namespace BrataVan.Pages
{
    /// <summary>
    /// Determinaciones de una cartera por beneficiario; para la seleccionada abre sus incidencias, bonificaciones,
    /// descuentos, archivos, tickets, conceptos comerciales y su PDF, y muestra las órdenes de trámite.
    /// </summary>
    public partial class ACO_PageDeterminationBeneficiary : Page
    {
        /// <summary>
        /// Only passed on to the trámite orders page.
        /// </summary>
        public int _IdCompany { get; set; }
        /// <summary>
        /// Filters the determinations list on load and is passed to the orders page; an unset value
        /// is 0 and queries wallet 0.
        /// </summary>
        public int _WalletID { get; set; }

        private int _IdUsuario;
        /// <summary>
        /// One manager instance serves the list, the tickets and the PDF tables.
        /// </summary>
        private ACO_DeterminacionWebManager _DeterminacionWebManager = new ACO_DeterminacionWebManager();

        /// <summary>
        /// Quien la crea fija _IdCompany y _WalletID después de construirla; la lista se llena al cargar la página.
        /// </summary>
        public ACO_PageDeterminationBeneficiary(int idUsuario)
        {
            InitializeComponent();
            _IdUsuario = idUsuario;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid is bound to the DataTable's DefaultView, so its items are DataRowView,
            // which is what SelectedDetermination casts to.
            dgDeterminaciones.ItemsSource = _DeterminacionWebManager.GetDeterminacionesBeneficiario(_WalletID).DefaultView;
        }

        /// <summary>
        /// Returns the selected row, or null after warning the user, so callers need only a null
        /// check and never show their own message.
        /// </summary>
        private DataRowView SelectedDetermination()
        {
            DataRowView row = dgDeterminaciones.SelectedItem as DataRowView;
            if (row == null)
            {
                MessageBox.Show("Selecciona una determinación.");
            }
            return row;
        }

        private void btnIncidencias_Click(object sender, RoutedEventArgs e)
        {
            DataRowView row = SelectedDetermination();
            if (row != null)
            {
                // Owner ties the incidents dialog to the window that hosts this page.
                new ACO_PageIncidencias(Convert.ToInt32(row["CtrlLotesDebt_Id"])) { Owner = Window.GetWindow(this) }.ShowDialog();
            }
        }

        private void btnBonificaciones_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other dialogs this one needs no selection and gets nothing about the
            // determination.
            new ACO_FrmBonificaciones().ShowDialog();
        }

        private void btnDescuentosProductor_Click(object sender, RoutedEventArgs e)
        {
            DataRowView row = SelectedDetermination();
            if (row == null)
            {
                return;
            }
            // The valid lots are the Id_Palletizado values of the determination's general costs;
            // they are listed in the prompt and checked against the answer, so with lots 12, 15 an
            // answer of "15" opens the dialog while "20" or text does nothing.
            var lotes = new CostoGeneralManager().GetAllBy(Convert.ToInt32(row["CtrlLotesDebt_Id"])).Select(c => c.Id_Palletizado).ToList();
            string lote = ACO_InputBox.Show("Descuentos al productor", "Lote de la determinación (" + string.Join(", ", lotes) + "):");
            if (int.TryParse(lote, out int idPalletizado) && lotes.Contains(idPalletizado))
            {
                new FIN_FrmCostoDescProductor(idPalletizado).ShowDialog();
            }
        }

        private void btnArchivos_Click(object sender, RoutedEventArgs e)
        {
            DataRowView row = SelectedDetermination();
            if (row == null)
            {
                return;
            }
            // Files belong to the beneficiary's invoice, so a row with no Xml_Id stops here before
            // Convert.ToInt32 would fail on DBNull.
            if (row["Xml_Id"] == DBNull.Value)
            {
                MessageBox.Show("La determinación no tiene factura del beneficiario.");
                return;
            }
            FIN_FrmProducerPaymentFile frmFiles = new FIN_FrmProducerPaymentFile(Convert.ToInt32(row["CtrlLotesDebt_Id"]), Convert.ToInt32(row["Xml_Id"]), _IdUsuario);
            // Both file lists are seeded before ShowDialog, which blocks until the dialog closes.
            frmFiles.SeedDataArchivosDeterminacion();
            frmFiles.SeedDataArchivosGroupFile();
            frmFiles.ShowDialog();
        }

        private void btnTickets_Click(object sender, RoutedEventArgs e)
        {
            DataRowView row = SelectedDetermination();
            if (row != null)
            {
                new ACO_FrmTickets(_DeterminacionWebManager.GetTicketsDeterminacion(Convert.ToInt32(row["CtrlLotesDebt_Id"]))).ShowDialog();
            }
        }

        private void btnConceptos_Click(object sender, RoutedEventArgs e)
        {
            DataRowView row = SelectedDetermination();
            if (row != null)
            {
                var lotes = new CostoGeneralManager().GetAllBy(Convert.ToInt32(row["CtrlLotesDebt_Id"])).Select(c => c.Id_Palletizado).ToList();
                new ConceptosByProveedor(lotes).ShowDialog();
            }
        }

        private void btnDeterminacionPdf_Click(object sender, RoutedEventArgs e)
        {
            DataRowView row = SelectedDetermination();
            if (row == null)
            {
                return;
            }
            string carpeta = ACO_InputBox.Show("Determinación", "Carpeta donde guardar el PDF de la determinación:");
            // A blank or whitespace answer cancels the export.
            if (!string.IsNullOrWhiteSpace(carpeta))
            {
                try
                {
                    var tablas = _DeterminacionWebManager.GetTablasDeterminacion(Convert.ToInt32(row["CtrlLotesDebt_Id"]));
                    // The text returned by ExportarDeterminacion is shown as is.
                    MessageBox.Show(ExcelFlujoEfectivoHelper.ExportarDeterminacion(tablas, carpeta));
                }
                catch (Exception ex)
                {
                    // Any failure while reading the tables or writing the file ends here with its
                    // message.
                    MessageBox.Show("Error al crear el archivo: " + ex.Message);
                }
            }
        }

        private void btnOrdenesTramite_Click(object sender, RoutedEventArgs e)
        {
            // Each click navigates to a new orders page carrying the same company, user and wallet
            // ids.
            FrameOrdenTramite.Navigate(new ACO_PageOrdenTra { _IdCompany = _IdCompany, _IdUsuario = _IdUsuario, _WalletID = _WalletID });
        }
    }
}
