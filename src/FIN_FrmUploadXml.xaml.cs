/*
 * Lets the user pick one or more XML files, reads each into a finance model and inserts it, then
 * lists in a label every file that was skipped or failed. The file dialog fills _Files and
 * DefaultPath, and the save handler later walks _Files, so the search must run before the save for
 * anything to be stored. Each file is read through StartXmlRead, which turns a read error into a
 * null result, and is then inserted through FIN_XmlManager. An insert failure is logged and
 * listed, and the loop goes on to the next file.
 */
using BrataVan.Helpers;
using Logic.Managers;
using Logic.Managers.Util;
using Logic.Models.Finance;
using Logic.Models.Util;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan
{
    /// <summary>
    /// Lógica de interacción para FIN_FrmUploadXml.xaml
    /// </summary>
    public partial class FIN_FrmUploadXml : Window
    {
        /// <summary>
        /// Starts at the drive root and is moved to the folder of the first selected file, so the
        /// next dialog opens where the user last looked.
        /// </summary>
        private string DefaultPath = @"C:\";
        /// <summary>
        /// Paths from the last dialog selection. It stays empty until a selection is made, and in
        /// that case the save loop does nothing.
        /// </summary>
        private string[] _Files = { };

        public FIN_FrmUploadXml()
        {
            // Closes only the first open companies window; break ends the loop right after that
            // Close.
            foreach (Window win in Application.Current.Windows)
                if (win is FIN_FrmCompanies)
                {
                    win.Close();
                    break;
                }

            InitializeComponent();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a new companies window with 0 as its argument; this window stays open.
            FIN_FrmCompanies window = new(0);
            window.Show();
        }

        private void btnSearchFiles_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new()
            {
                InitialDirectory = DefaultPath,
                Title = "Selecciona un archivo",
                Filter = "Text files (*.xml)|*.xml|All files (*.*)|*.*",
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                if (openFileDialog.FileNames is not null && openFileDialog.FileNames.Count() > 0)
                {
                    lblSearchError.Visibility = Visibility.Hidden;
                    lblSearchError.Content = string.Empty;

                    _Files = openFileDialog.FileNames;
                    DefaultPath = Path.GetDirectoryName(openFileDialog.FileNames[0]);
                    // Only the first path is shown even when several are selected, but the save
                    // uses all of _Files. The save checks this text, not _Files, to decide whether
                    // a file was chosen.
                    FilesTextBox.Text = openFileDialog.FileNames[0];
                }
            }
        }

        private void FilesTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Only shows the error when the box is emptied; the label is hidden again only by a
            // new selection in the search handler.
            if (string.IsNullOrEmpty(FilesTextBox.Text))
            {
                lblSearchError.Visibility = Visibility.Visible;
                lblSearchError.Content = "Debes seleccionar un archivo.";
            }
        }

        private void btnSaveFiles_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(FilesTextBox.Text))
                {
                    lblSearchError.Visibility = Visibility.Visible;
                    lblSearchError.Content = "Debes seleccionar un archivo.";
                }
                else
                {
                    string notValidFiles = string.Empty;
                    FIN_XmlManager xmlManager = new();
                    UTIL_ErrorLogManager errorLogManager = new();

                    foreach (string filePath in _Files)
                    {
                        // The comparison ignores case, so "a.XML" is read. Any other file is
                        // listed by its full path.
                        if (Path.GetExtension(filePath).Equals(".xml", StringComparison.OrdinalIgnoreCase))
                        {
                            // Null here comes from a read error, which has already been shown in a
                            // message box, or from the helper itself. Either case is reported as a
                            // file that is not of the income type.
                            var model = StartXmlRead(filePath);

                            if (model != null)
                            {
                                // The stored name joins the two ids with an underscore; for
                                // example, UUID "ABC" and Xml_Id 5 give "ABC_5".
                                model.FileName = string.Format("{0}_{1}", model.UUID, model.Xml_Id);
                                xmlManager.Insert(model);

                                // A failed insert is written to the error log with user 0 and
                                // listed with the files not saved; the loop continues.
                                if (!xmlManager.Success)
                                {
                                    errorLogManager.Insert(new UTIL_ErrorLog { IdUser = 0, ErrorMessage = xmlManager.Message, LogDate = DateTime.Now });
                                    notValidFiles += "El archivo " + Path.GetFileName(filePath) + " no se guardó: " + xmlManager.Message + " * ";
                                }
                            }
                            else
                            {
                                notValidFiles += "El archivo " + Path.GetFileName(filePath) + " cargado no es de tipo ingreso. * ";
                            }
                        }
                        else
                        {
                            // Every entry in the list ends with " * " so that the entries stay
                            // apart in the single label.
                            notValidFiles += filePath + " * ";
                        }
                    }

                    if (!string.IsNullOrEmpty(notValidFiles))
                    {
                        // Appends to what the label already holds. Messages from earlier saves
                        // stay until a new file selection clears the label.
                        lblSearchError.Content += notValidFiles;
                        lblSearchError.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception stops the remaining files; those already inserted stay inserted.
                // The error is logged and shown.
                UTIL_ErrorLogManager errorLogManager = new();
                errorLogManager.Insert(new UTIL_ErrorLog { IdUser = 0, ErrorMessage = err.Message, LogDate = DateTime.Now });
                MessageBox.Show("Ocurrió un error, no se cargaron los archivos restantes: " + err.Message);
            }
        }

        private Xml? StartXmlRead(string filePath)
        {
            try
            {
                // Any exception is caught per file, so a bad file produces null instead of
                // reaching the outer catch and stopping the remaining files.
                return XmlHelper.GetModel(filePath, Path.GetFileName(filePath));
            }
            catch (Exception err)
            {
                MessageBox.Show("Error reading file '" + filePath + "': " + err.Message);
                return null;
            }
        }

        private void btnCompany_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
