/*
 * Loads the user by id and binds it as DataContext so the menu can read its permission flags. A
 * superuser gets the finance and budget flags turned on in this copy. The clicked button's Tag
 * picks the window to open.
 */
using BrataVan.Views.Contraloria;
using Logic.Managers.Auth;
using Logic.Models.Auth;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.Pages
{
    public partial class UTIL_PageSideMenu : Page
    {
        private readonly int _IdUsuario;

        public UTIL_PageSideMenu(int idUsuario)
        {
            InitializeComponent();
            _IdUsuario = idUsuario;
            // An unknown id gives an empty AUT_User, so the bindings still have an object to read.
            var user = new AUT_UserManager().GetUser(idUsuario) ?? new AUT_User();
            if (user.IsSuperUser) user.EnableFinances = user.EnableBudgets = true;
            DataContext = user;
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            // A Tag that matches no case opens nothing.
            switch (((Button)sender).Tag.ToString())
            {
                case "1":
                    new FIN_FrmCompanies(_IdUsuario).Show();
                    break;
                case "2":
                    // Tags 2, 3 and 4 map to FrmMainBudget's second argument 1, 2 and 3.
                    new FrmMainBudget(_IdUsuario, 1);
                    break;
                case "3":
                    new FrmMainBudget(_IdUsuario, 2);
                    break;
                case "4":
                    new FrmMainBudget(_IdUsuario, 3);
                    break;
                case "5":
                    new CTRA_FrmDepartmentBudget().Show();
                    break;
            }
        }
    }
}
