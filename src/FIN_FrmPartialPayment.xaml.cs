using System.Windows;

namespace BrataVan
{
    /// <summary>
    /// Pago parcial de las deudas seleccionadas; quien lo abre le da su PartialPaymentViewModel como DataContext.
    /// </summary>
    public partial class FIN_FrmPartialPayment : Window
    {
        public FIN_FrmPartialPayment()
        {
            InitializeComponent();
        }
    }
}
