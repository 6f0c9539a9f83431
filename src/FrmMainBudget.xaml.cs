/*
 * A window that hosts budget pages, chosen by opc. The constructor stores the user id, closes the
 * first login window it finds, loads the XAML and then calls Redirigir. For opc 1 and 3 it shows
 * itself with a side menu and a page in its main frame. For opc 2 it closes itself and opens the
 * separate budget-advance window instead. Three section toggle buttons are kept mutually
 * exclusive, and any frame navigation clears all three.
 */
using BrataVan.Pages;
using BrataVan.Pages.Contraloria;
using BrataVan.Views.Contraloria;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan;
/// <summary>
/// Interaction logic for FrmMainBudget.xaml
/// </summary>
public partial class FrmMainBudget : Window
{
    /// <summary>
    /// This property is static, so creating another FrmMainBudget replaces the user id for every
    /// instance.
    /// </summary>
    public static int _idUser { get; set; }
    public FrmMainBudget(int id_user, int opc)
    {
        _idUser = id_user;
        foreach (Window window in Application.Current.Windows)
        {
            if (window is AUT_Login)
            {
                window.Close();
                break;
            }
        }

        InitializeComponent();
        Redirigir(opc);
    }

    public void Redirigir(int opc)
    {
        // Passing a Window to GetWindow returns that same window, so mainWindow is this window.
        Window mainWindow = Window.GetWindow(this);

        switch (opc)
        {
            case 1: //Cuentas de Presupuestos
                CTRA_Budget_Account_Catalog ctra = new CTRA_Budget_Account_Catalog(_idUser);
                UTIL_PageSideMenu menu = new UTIL_PageSideMenu(_idUser);
                mainWindow.Show();
                SideMenu.Navigate(menu);
                MainFrame.Navigate(ctra);
                break;

            // Budget advance is a separate window, so this window closes and that one opens.
            case 2: //Presupuestos
                CTRA_FrmBudgetAdvance ctra2 = new CTRA_FrmBudgetAdvance(_idUser);
                menu = new UTIL_PageSideMenu(_idUser);
                SideMenu.Navigate(menu);
                mainWindow.Close();
                ctra2.Show();
                break;

            // For any opc other than 1, 2 or 3, no page is loaded and the window is not shown.
            case 3: //AUTORIZACIONES

                CTRA_AuthorizationBudget ctra3 = new CTRA_AuthorizationBudget(_idUser);
                menu = new UTIL_PageSideMenu(_idUser);
                mainWindow.Show();
                SideMenu.Navigate(menu);
                MainFrame.Navigate(ctra3);
                break;
        }


    }

    /// <summary>
    /// Unchecking the other two buttons does not raise Checked, so this handler does not run again
    /// for them.
    /// </summary>
    private void SectionButton_Checked(object sender, RoutedEventArgs e)
    {
        if (sender == Section1Button)
        {
            Section2Button.IsChecked = false;
            Section3Button.IsChecked = false;
        }
        else if (sender == Section2Button)
        {
            Section1Button.IsChecked = false;
            Section3Button.IsChecked = false;
        }
        else if (sender == Section3Button)
        {
            Section1Button.IsChecked = false;
            Section2Button.IsChecked = false;
        }
    }

    /// <summary>
    /// Any navigation of the main frame clears all three section buttons.
    /// </summary>
    private void MainFrame_Navigated(object sender, RoutedEventArgs e)
    {
        Section1Button.IsChecked = false;
        Section2Button.IsChecked = false;
        Section3Button.IsChecked = false;
    }

}
