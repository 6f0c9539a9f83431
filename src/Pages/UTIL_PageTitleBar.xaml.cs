/*
 * Title bar page that shows the title its creator passes in.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.Pages
{
    public partial class UTIL_PageTitleBar : Page
    {
        public UTIL_PageTitleBar(Window owner, int idUsuario, string title)
        {
            InitializeComponent();
            txtTitle.Text = title;
        }
    }
}
