/*
 * Shows the wallets of a company and opens a detail window for a wallet chosen from the list or
 * from a wallet's buttons. Wallets whose name contains "Cartera nacional" or "Cartera
 * internacional" open the customer debt window with its view model. Every other wallet opens the
 * debt window. The opener must set _IdCompany and _IdUsuario and a WalletViewModel DataContext
 * before the window loads. These values are passed on to every child window and to the side menu
 * and title bar.
 */
using BrataVan.Pages;
using BrataVan.ViewModel.Finance;
using BrataVan.Views.Gathering;
using Logic.Managers;
using Logic.Models.Finance;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = HandyControl.Controls.MessageBox;

namespace BrataVan
{
    /// <summary>
    /// Lógica de interacción para FIN_FrmWallets.xaml
    /// </summary>
    public partial class FIN_FrmWallets : Window
    {
        /// <summary>
        /// Both ids are only passed on and never read back here; _IdUsuario is also used when the
        /// window loads.
        /// </summary>
        public int _IdCompany { get; set; }
        public int _IdUsuario { get; set; }

        public FIN_FrmWallets()
        {
            // Closes only the first open window of any of the four types; break ends the loop
            // after that one Close.
            foreach (Window win in Application.Current.Windows)
                if (win is FIN_FrmCompanies || win is FIN_FrmDebt || win is FIN_FrmCustomerDebt || win is FIN_FrmCostoGeneral)
                {
                    win.Close();
                    break;
                }

            InitializeComponent();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            FIN_FrmCompanies window = new(_IdUsuario);
            window.Show();
        }

        #region Events
        private async void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null when the selection is cleared or the item is not a Wallet, and in that case
            // nothing opens.
            var selectedItem = (lsWallets.SelectedItem as Wallet);
            if (selectedItem != null)
            {
                int hiddenId = selectedItem.Wallet_ID;

                // A case-sensitive substring test, so "Cartera nacional 2" matches but "cartera
                // nacional" does not.
                if (selectedItem.Name.Contains("Cartera nacional")
                    || selectedItem.Name.Contains("Cartera internacional"))
                {
                    FIN_FrmCustomerDebt clientsWindow = new();
                    clientsWindow._WalletID = hiddenId;
                    clientsWindow._IdUsuario = _IdUsuario;
                    clientsWindow._IdCompany = _IdCompany;

                    // The view model is assigned before Show so that the customer debt window's
                    // bindings have data when it first renders.
                    CustomerDebtViewModel clientViewModel = new(hiddenId, _IdUsuario);
                    clientsWindow.DataContext = clientViewModel;
                    clientsWindow.Show();
                }
                else
                {
                    FIN_FrmDebt debtWindow = new();
                    debtWindow._IdCompany = _IdCompany;
                    debtWindow._WalletID = hiddenId;
                    debtWindow._IdUsuario = _IdUsuario;
                    debtWindow.Show();
                }
            }
        }

        private void UI_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // Marking the event handled and re-raising a plain MouseWheelEvent on the parent
                // passes the scroll up to the enclosing container instead of letting this control
                // consume it.
                e.Handled = true;

                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);

                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;

                var parent = ((Control)sender).Parent as UIElement;

                parent?.RaiseEvent(eventArg);
            }
        }

        private void btnWalletEntry_Click(object sender, RoutedEventArgs e)
        {
            Button clickedButton = sender as Button;
            // The button's Tag carries the wallet id; for example, a Tag of "12" gives 12, and a
            // null Tag gives 0.
            int walletId = Convert.ToInt32(clickedButton.Tag);

            FIN_WalletManager walletManager = new();
            // The wallet is loaded again by id rather than taken from the list item. A failed load
            // shows an error, and a missing wallet shows an information message.
            var wallet = walletManager.Get(walletId);

            if (walletManager.Success)
            {
                if (wallet == null)
                {
                    MessageBox.Show("Esta cartera no esta disonible.", "Información", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else if (wallet.Name.Contains("Cartera nacional")
                           || wallet.Name.Contains("Cartera internacional"))
                {
                    FIN_FrmCustomerDebt clientsWindow = new();
                    clientsWindow._WalletID = walletId;
                    clientsWindow._IdUsuario = _IdUsuario;
                    clientsWindow._IdCompany = _IdCompany;

                    CustomerDebtViewModel clientViewModel = new(walletId, _IdUsuario);
                    clientsWindow.DataContext = clientViewModel;
                    clientsWindow.Show();
                }
                else
                {
                    FIN_FrmDebt debtWindow = new();
                    debtWindow._IdCompany = _IdCompany;
                    debtWindow._WalletID = walletId;
                    debtWindow._IdUsuario = _IdUsuario;
                    debtWindow.Show();
                }
            }
            else
            {
                MessageBox.Show("Ocurrio un error al cargar la pantalla.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnDeterminationWallet_Click(object sender, RoutedEventArgs e)
        {
            Button clickedButton = sender as Button;
            int walletId = Convert.ToInt32(clickedButton.Tag);

            // The determination window only receives the three ids; no DataContext is set here.
            ACO_FrmDetermination window = new();
            window._IdCompany = _IdCompany;
            window._WalletID = walletId;
            window._IdUsuario = _IdUsuario;
            window.Show();
        }

        private void btnCostoGeneral_Click(object sender, RoutedEventArgs e)
        {
            FIN_FrmCostoGeneral window = new();
            window._IdCompany = _IdCompany;
            // Uses the same Tag convention as the other wallet buttons to get the wallet id.
            window._WalletID = Convert.ToInt32(((Button)sender).Tag);
            window._IdUsuario = _IdUsuario;
            window.Show();
        }

        #endregion Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already be a WalletViewModel; its Title is passed to the title bar
            // together with the user id.
            var wallet = (WalletViewModel)DataContext;

            //Side menu
            SideMenu.Navigate(new UTIL_PageSideMenu(_IdUsuario));

            //Title bar
            TitleBar.Navigate(new UTIL_PageTitleBar(this, _IdUsuario, wallet.Title));
        }
    }
}
