/*
 * Edits a wallet's period payments in a grid and saves each row as soon as a cell edit ends. On
 * load the window builds its view model from the wallet id and passes the user id, so the caller
 * must set both before the window loads. On a commit the edited text is pushed into the row
 * object, then the row is saved through the manager and any failure is shown in a message box.
 */
using Logic.Managers;
using Logic.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using Logic;

namespace BrataVan
{
    public partial class FIN_FrmPeriodPayment : Window
    {
        public int _WalletID { get; set; }
        public int _IdUsuario { get; set; }
        FIN_PeriodPaymentManager _PeriodPaymentManager = new();
        
        public FIN_FrmPeriodPayment()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = new BrataVan.ViewModel.Finance.PeriodPaymentViewModel(_WalletID) { _IdUsuario = _IdUsuario };
        }

        private void dgPeriods_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // CellEditEnding fires before the binding writes back, so UpdateSource forces the
            // typed text into the item; without it Save would store the old value.
            if (e.EditAction == DataGridEditAction.Commit && e.EditingElement is TextBox txt)
                txt.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            if (e.Row.Item is PeriodPayment period)
                Save(period);
        }

        void Save(PeriodPayment period)
        {
            try
            {
                period.IdUserModified = _IdUsuario;
                _PeriodPaymentManager.Update(period);
                // Update reports failure through Success and Message rather than throwing; thrown
                // exceptions land in the catch below.
                if (!_PeriodPaymentManager.Success)
                {
                    HandyControl.Controls.MessageBox.Show("Error al guardar: " + _PeriodPaymentManager.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            catch (Exception ex)
            {
                HandyControl.Controls.MessageBox.Show("Ocurrió un error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
