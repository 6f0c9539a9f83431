/*
 * WPF window exposing four settable integer properties for a caller to fill; its constructor loads
 * the XAML-defined layout through InitializeComponent.
 */
using System.Windows;
using BrataVan.Helpers;
using Logic;

namespace BrataVan
{
    public partial class FIN_FrmCustomerDebtDetails : Window
    {
        public int _IdUsuario { get; set; }
        public int _WalletID { get; set; }
        public int _IdCompany { get; set; }
        public int _IdDocumento { get; set; }

        public FIN_FrmCustomerDebtDetails()
        {
            InitializeComponent();
        }
    }
}
