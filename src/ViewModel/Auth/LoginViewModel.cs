/*
 * Backs the login form. LoginCommand checks UserName and Password with the user manager, stores
 * the remember-me choice in application settings and opens the home window with the user's
 * permission flags.
 */
using BrataVan.Helpers;
using Logic.Managers.Auth;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using MessageBox = HandyControl.Controls.MessageBox;

namespace BrataVan.ViewModel.Auth;

public class LoginViewModel
{
    public string UserName { get; set; }
    public string Password { get; set; } = string.Empty;
    public bool RememberMe { get; set; }
    public ICommand LoginCommand { get; }

    public LoginViewModel()
    {
        LoginCommand = new RelayCommandHelper(Login);
    }

    private void Login()
    {
        // A null user means the credentials were rejected, and nothing is saved and no window
        // opens.
        var user = new AUT_UserManager().Login(UserName, Password);
        if (user == null)
        {
            MessageBox.Show("Usuario o contraseña incorrectos.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        /*GUARDA 'RECORDARME' EN 'AJUSTES'; LA CONTRASEÑA VA CIFRADA PARA EL USUARIO DE WINDOWS*/
        Properties.Settings.Default.Password = RememberMe ? Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(Password), null, DataProtectionScope.CurrentUser)) : string.Empty;
        // The flag is saved together with the password, so unticking remember-me clears the stored
        // password on the next successful login.
        Properties.Settings.Default.RememberMe = RememberMe;
        Properties.Settings.Default.Save();

        new FrmHome(user.Id_User, user.EnableFinances, user.EnableShopping, user.EnableBudgets, user.IsSuperUser, UserName, Password).Show();
    }
}
