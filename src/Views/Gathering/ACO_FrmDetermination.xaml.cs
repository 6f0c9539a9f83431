/*
 * Hosts the beneficiary determination page for one company, user and wallet, with back, refresh
 * and download buttons. The three id properties must be set after construction and before the
 * window loads, because the Loaded handler reads them to build the page. The back and download
 * buttons open other windows that carry the same ids.
 */
using System.Windows;
using System.Windows.Controls;
using Logic.Models;
using Logic.Managers.Finance;
using Logic.Managers;
using BrataVan.ViewModel.Finance;
using BrataVan.Pages;

namespace BrataVan.Views.Gathering
{
    public partial class ACO_FrmDetermination
    {
        public int _IdCompany { get; set; } = 0;
        public int _IdUsuario { get; set; } = 0;
        public int _WalletID { get; set; } = 0;

        public ACO_FrmDetermination()
        {
            InitializeComponent();

            Loaded += MainWindow_Loaded;
        }

        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize and navigate to the determination page
            var determinationPage = new ACO_PageDeterminationBeneficiary(_IdUsuario);
            determinationPage._IdCompany = _IdCompany;
            determinationPage._WalletID = _WalletID;
            FrameDeterminations.Navigate(determinationPage);
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            var walletsWindow = new FIN_FrmWallets();
            walletsWindow._IdCompany = _IdCompany;
            walletsWindow._IdUsuario = _IdUsuario;
            walletsWindow.DataContext = new WalletViewModel(_IdCompany, _IdUsuario);
            walletsWindow.Show();
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Refresh builds a new determination page from the current ids and navigates the frame
            // to it, instead of reusing the page already shown.
            MainWindow_Loaded(sender, e);
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            new ACO_FrmDownloadDeterminations { _IdUsuario = _IdUsuario, _WalletID = _WalletID }.Show();
        }
    }
}
