using BrataVan.Pages;
using BrataVan.ViewModel.Auth;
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
            passwordBox.Password = Properties.Settings.Default.Password;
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
