/*
 * The main menu shown after login. Access to finance, purchasing and budgets is exposed as
 * bindable bool properties that raise PropertyChanged. The constructor closes the login window,
 * keeps the user id and credentials, grants all three areas to a super user and otherwise uses the
 * flags passed in, then makes itself the DataContext. A menu click records an entry for the chosen
 * area, opens it and closes this window. The purchasing area is an external application launched
 * through cmd.exe, and the credentials are handed to it encrypted in a temp file.
 */
using Logic.Managers.Auth;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.ComponentModel;
using Logic.Helpers;
using BrataVan.Views.Contraloria;

namespace BrataVan;
/// <summary>
/// Lógica de interacción para FrmHome.xaml
/// </summary>
public partial class FrmHome : Window, INotifyPropertyChanged
{
    private int id_User;
    private bool _enableFinances;
    private bool _enableShopping;
    private bool _enableBudgets;
    /// <summary>
    /// A single manager instance is used to record the area entries for every click.
    /// </summary>
    Logic.Managers.Auth.AUT_UserManager loginManager = new Logic.Managers.Auth.AUT_UserManager();
    private bool isSuperUser;
    private string _user;
    /// <summary>
    /// The user name and password are kept only so OpenRequisitions can write them out.
    /// </summary>
    private string _password;
    public FrmHome(int id_user, bool Enable_Finances, bool Enable_Shopping, bool Enable_Budgets, bool IsSuperUser, string user, string password)
    {
        foreach (Window window in Application.Current.Windows)
        {
            if (window is AUT_Login) // Verifica si la ventana actual es la de inicio de sesión
            {
                window.Close(); // Cierra la ventana
                break; // Termina el bucle
            }
        }


        id_User = id_user;
        _user = user;
        _password = password;

        // The super-user flag overrides the individual flags.
        if (IsSuperUser)
        {
            // These setters run before the DataContext is assigned, so no binding listens yet; the
            // bindings read the final values once DataContext is set.
            EnableFinances = true;
            EnableShopping = true;
            EnableBudgets = true;
        }
        else
        {
            EnableFinances = Enable_Finances;
            EnableShopping = Enable_Shopping;
            EnableBudgets = Enable_Budgets;
        }
        InitializeComponent();
        DataContext = this; //NECESARIO INICIALIZAR 'INITIALIZECOMPONENT' ANTES DE DATACONTEXT
    }


    public bool EnableFinances
    {
        get => _enableFinances;
        set
        {
            // PropertyChanged is raised only when the value actually changes.
            if (_enableFinances != value)
            {
                _enableFinances = value;
                OnPropertyChanged(nameof(EnableFinances));
            }
        }
    }

    public bool EnableShopping
    {
        get => _enableShopping;
        set
        {
            if (_enableShopping != value)
            {
                _enableShopping = value;
                OnPropertyChanged(nameof(EnableShopping));
            }
        }
    }

    public bool EnableBudgets
    {
        get => _enableBudgets;
        set
        {
            if (_enableBudgets != value)
            {
                _enableBudgets = value;
                OnPropertyChanged(nameof(EnableBudgets));
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


    //MENU PRINCIPAL
    private void NewRute_Click(object sender, RoutedEventArgs e)
    {
        var clickedButton = sender as System.Windows.Controls.Button;
        // The Tag selects the area: "1" is finance, "2" is purchasing and "3" is budgets. A null
        // Tag, or a sender that is not a Button, throws here.
        var tagValue = clickedButton.Tag.ToString(); // Obtiene el valor del Tag


        switch (tagValue)
        {
            case "1":
                // The entry is recorded before the area opens, so a failed recording means no
                // window is opened.
                loginManager.InsertEntryRegistration(id_User, "FINANZAS");
                FIN_FrmCompanies newS = new FIN_FrmCompanies(id_User);
                newS.Show();
                break;
            case "2":
                loginManager.InsertEntryRegistration(id_User, "COMPRAS");
                OpenRequisitions();
                break;
            case "3":
                loginManager.InsertEntryRegistration(id_User, "PRESUPUESTOS");
                CTRA_FrmBudgetAdvance ctra = new CTRA_FrmBudgetAdvance(id_User);
                ctra.Show();
                break;
        }
        // This window closes after any tag, including one that matches no case.
        this.Close();
    }

    /// <summary>
    /// The user name and password are each encrypted and written as "user|password" to params.txt
    /// in the user's temp folder, replacing any earlier file. The ClickOnce link is then launched
    /// through cmd.exe.
    /// </summary>
    private void OpenRequisitions()
    {
        // Cifrar y cargar los parámetros en un archivo temporal
        string encryptedUser = EncryptionHelper.Encrypt(_user);
        string encryptedPassword = EncryptionHelper.Encrypt(_password);
        string tempFile = Path.Combine(Path.GetTempPath(), "params.txt");
        File.WriteAllText(tempFile, $"{encryptedUser}|{encryptedPassword}");

        // Ruta de la aplicación ClickOnce
        string appLink = @"\\fileserver.example\Share\Usuario\COMPRAS\REQUISICIONES.application";

        // Comando para ejecutar la aplicación ClickOnce
        ProcessStartInfo psi = new ProcessStartInfo
        {
            FileName = "cmd.exe",
            Arguments = $"/c \"{appLink}",
            UseShellExecute = false,
            CreateNoWindow = false
        };

        // Process.Start does not wait for the launched process, so NewRute_Click closes this
        // window right after.
        Process.Start(psi); // Ejecuta el comando
    }
}
