/*
 * A modal text prompt: the static Show opens it as a dialog and returns the typed text on Accept,
 * or null on Cancel or any other close.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.Views.Gathering
{
    public partial class ACO_InputBox : Window
    {
        public string InputText { get; private set; }

        public string leyenda { get; set; }

        public ACO_InputBox(string title, string prompt)
        {
            InitializeComponent();
            Title = title;
            TextBoxInput.Focus();
            // leyenda is set before DataContext is assigned, so the window's bindings read the
            // prompt when the context is attached.
            leyenda = prompt;

            DataContext = this;
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            InputText = TextBoxInput.Text;
            // Setting DialogResult to true ends ShowDialog with true, and Show then returns
            // InputText.
            DialogResult = true;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public static string Show(string title, string prompt)
        {
            var inputBox = new ACO_InputBox(title, prompt);
            return inputBox.ShowDialog() == true ? inputBox.InputText : null;
        }
    }
}
