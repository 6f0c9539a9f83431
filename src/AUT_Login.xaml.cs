using BrataVan.Pages;
using BrataVan.ViewModel.Auth;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace BrataVan;
/// <summary>
/// Lógica de interacción para AUT_Login.xaml
/// </summary>
public partial class AUT_Login : Window
{
    public AUT_Login()
    {
        InitializeComponent();
        // DataContext must be set before the saved password is put in the box, because that raises
        // PasswordChanged, which copies it into the view model.
        DataContext = new LoginViewModel();
        /*AUTOCOMPLETADO DE PASSWORD*/
        if (!string.IsNullOrEmpty(Properties.Settings.Default.Password))
        {
            try
            {
                passwordBox.Password = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(Properties.Settings.Default.Password), null, DataProtectionScope.CurrentUser));
            }
            // A password saved unencrypted by an earlier version can't be read back, so the box stays empty.
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
            }
        }

        /*RECUPERA LA OPCIÓN 'RECORDARME' DE 'AJUSTES'*/
        chkRemeberMe.IsChecked = Properties.Settings.Default.RememberMe;
    }


    private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
        var viewModel = DataContext as LoginViewModel;
        if (viewModel != null)
        {
            viewModel.Password = passwordBox.Password;
        }
    }
}
