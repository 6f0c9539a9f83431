/*
 * Backs a WPF page that lists debt lot determinations for one wallet. The wallet and user ids set
 * on the public properties feed both the details dialog and the Excel export, so callers set them
 * before the buttons are used. Searching is handed to the view model in the DataContext. The
 * button handlers create managers directly, check their Success flag and only then use the loaded
 * data.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrataVan.Helpers;
using BrataVan.ViewModel.Finance;
using Logic.Managers;
using Logic.Managers.Produccion;
using Logic.Models;
using Logic.Models.Finance;

namespace BrataVan.Pages {
    
    
    /// <summary>
    /// FIN_PageCtrlLotesDebt
    /// </summary>
    public partial class FIN_PageCtrlLotesDebt : Page {
        
        public int _IdCompany { get; set; }

        public int _WalletID { get; set; }

        public int _IdUsuario { get; set; }

        public FIN_PageCtrlLotesDebt() {
            InitializeComponent();
        }

        private void btnDetails_Click(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            // The row's CtrlLotesDebt is read from the button's Tag, so the button is expected to
            // be bound to that item.
            CtrlLotesDebt lotesDebt = button.Tag as CtrlLotesDebt;
            CostoGeneralManager costoManager = new CostoGeneralManager();
            costoManager.GetAllBy(lotesDebt.CtrlLotesDebt_Id);
            // On failure nothing is shown, and the dialog opens only when the cost records loaded.
            if (costoManager.Success) {
                FIN_FrmDetermination frmDetermination = new FIN_FrmDetermination(costoManager.DataList, _IdUsuario, _WalletID, 1, lotesDebt.Description, 0);
                frmDetermination.ShowDialog();
            }
        }

        private void dgDeterminaciones_Sorting(object sender, DataGridSortingEventArgs e) {
        }

        private void dgDeterminaciones_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
        }

        private void btnDownloadDeterminationReport_Click(object sender, RoutedEventArgs e) {
            try {
                FIN_CtrlLotesDebtManager lotesDebtManager = new FIN_CtrlLotesDebtManager();
                // Reading .Value on a date picker with no selected date throws
                // InvalidOperationException, which the catch below reports as a file creation
                // error.
                lotesDebtManager.GetAllBy(dpFechaInicio.SelectedDate.Value, dpFechaFin.SelectedDate.Value, _WalletID, "");
                if (lotesDebtManager.Success) {
                    List<CtrlLotesDebt> determinations = lotesDebtManager.DataList;
                    FIN_WalletManager walletManager = new FIN_WalletManager();
                    Wallet wallet = walletManager.Get(_WalletID);
                    ExcelFlujoEfectivoHelper.ExportDeterminations(determinations, wallet);
                } else {
                    HandyControl.Controls.MessageBox.Show("Ocurrió un error al cargar las determinaciones:" + lotesDebtManager.Message, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                }
            } catch (Exception ex) {
                MessageBox.Show("Error al crear el archivo: " + ex.Message);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e) {
            (DataContext as CtrlLotesDebtViewModel)?.Search();
        }
    }
}
