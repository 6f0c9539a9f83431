using System.Windows;
using System.Windows.Controls;
using BrataVan.Pages;
using BrataVan.ViewModel.Finance;
using Logic.Models;
using Logic.Managers.Finance;
using Logic.Managers;

namespace BrataVan.Views.Gathering
{
    public partial class ACO_FrmDownloadDeterminations
    {
        public int _IdUsuario { get; set; } = 0;
        public int _WalletID { get; set; } = 0;

        public ACO_FrmDownloadDeterminations()
        {
            InitializeComponent();

            Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// The download page is created on Loaded, so the wallet and user ids set after
        /// construction reach it and its view model.
        /// </summary>
        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize and navigate to the determinations download page
            var determinationPage = new FIN_PageCtrlLotesDebt();
            determinationPage._IdUsuario = _IdUsuario;
            determinationPage._WalletID = _WalletID;
            determinationPage.DataContext = new CtrlLotesDebtViewModel(_WalletID, _IdUsuario);
            FrameDownloadDetermination.Navigate(determinationPage);
        }
    }
}
