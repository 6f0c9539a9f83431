using System.Windows;
using System.Windows.Controls;
using BrataVan.Pages;
using Logic.Models;
using Logic.Managers.Finance;
using Logic.Managers;

namespace BrataVan.Views.Gathering
{
    public partial class ACO_FrmDownloadDeterminations
    {
        public ACO_FrmDownloadDeterminations()
        {
            InitializeComponent();

            Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// The download page is created on Loaded and shown in the frame. It takes no company or
        /// user ids.
        /// </summary>
        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize and navigate to the determinations download page
            var determinationPage = new FIN_PageCtrlLotesDebt();
            FrameDownloadDetermination.Navigate(determinationPage);
        }
    }
}
