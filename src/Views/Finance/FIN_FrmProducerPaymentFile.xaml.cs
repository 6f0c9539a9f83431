using Logic.Managers.Acopio;
using Logic.Models.Acopio;
using Logic.Models.Contraloria;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BrataVan.Views.Finance
{
    /// <summary>
    /// Interaction logic for FIN_FrmProducerPaymentFile.xaml
    /// </summary>
    public partial class FIN_FrmProducerPaymentFile : Window
    {
        private ACO_DeterminacionWebManager _DeterminacionWebManager = new ACO_DeterminacionWebManager();
        private int idGroupFileID = 0;
        private int xml_id = 0;
        private int id_user = 0;

        /// <summary>
        /// The grids are not filled here. SeedDataArchivosDeterminacion and
        /// SeedDataArchivosGroupFile must be called after construction.
        /// </summary>
        public FIN_FrmProducerPaymentFile(int GroupFileID,int id_xml, int idUsuario)
        {
            InitializeComponent();
            idGroupFileID = GroupFileID;
            xml_id = id_xml;    //Asignar id del xml
            id_user = idUsuario;    //Asignar id del usuario
        }


        public void SeedDataArchivosDeterminacion()
        {
            // Needs at least two ids. A shorter list throws ArgumentOutOfRangeException at the
            // indexing below.
            List<int> RelGroupFileLotXMLxDet= ACO_DeterminacionWebManager.GetIdDeterminacionBeneficiario(xml_id);

            DataTable dataTable = _DeterminacionWebManager.GetArchivosDeterminacion(RelGroupFileLotXMLxDet[0], RelGroupFileLotXMLxDet[1]);
            // Setting the source to null first forces the grid to rebind, even when the new view
            // matches the old one.
            this.dgArchivosExpedienteProductor.ItemsSource = null;
            this.dgArchivosExpedienteProductor.ItemsSource = dataTable.DefaultView;
        }
        public void SeedDataArchivosGroupFile()
        {
            DataTable dataTable = _DeterminacionWebManager.GetArchivosExpediente(idGroupFileID); 
            this.dgArchivosExtraExpediente.ItemsSource = null;
            this.dgArchivosExtraExpediente.ItemsSource = dataTable.DefaultView;
        }

        /// <summary>
        /// The path is the configured folder plus the name plus Tipo, so Tipo must include its
        /// leading dot, for example "acta" + ".pdf" gives "acta.pdf". Any failure while opening
        /// shows only the generic message.
        /// </summary>
        private void btnSeeFilesExpediente(object sender, RoutedEventArgs e)
        {
            string Nombre_Archivo = "";
            string Tipo_Archivo = "";
            string folderPath = ConfigurationManager.AppSettings["ExpedientesDeterminaciones"];
            try
            {
                var button = sender as Button;
                var row = (DataRowView)button.Tag;
                if (row != null)
                {
                    Nombre_Archivo = row["Nombre de Archivo"].ToString();
                    Tipo_Archivo = row["Tipo"].ToString();
                }
                var fullPath = folderPath + "\\" + Nombre_Archivo + Tipo_Archivo;
                Process.Start(new ProcessStartInfo
                {
                    FileName = fullPath,
                    UseShellExecute = true // Esto abrirá el archivo con la aplicación predeterminada
                });
            }
            catch (Exception)
            {
                MessageBox.Show("Ocurrio un error al abrir el archivo.");
            }
        }
        /// <summary>
        /// The stored file name is used as the last path part exactly as stored, so it has to
        /// include its extension.
        /// </summary>
        private void btnSeeFilesProductor(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = sender as Button;
                ArchivosDeterminacion Archivo = new ArchivosDeterminacion();
                var row = (DataRowView)button.Tag;
                if (row != null)
                {
                    Archivo.Id_Archivo = Convert.ToInt32(row["Id_Archivo"]);
                    Archivo.Ruta_Archivo = row["Ruta_Archivo"].ToString();
                    Archivo.Tipo_Archivo = row["Tipo_Archivo"].ToString();
                    Archivo.Nombre_Archivo = row["Nombre_Archivo"].ToString();
                    Archivo.Validacion = row["Validacion"].ToString();
                }
                var fullPath = Archivo.Ruta_Archivo + "\\" + Archivo.Nombre_Archivo;
                Process.Start(new ProcessStartInfo
                {
                    FileName = fullPath,
                    UseShellExecute = true // Esto abrirá el archivo con la aplicación predeterminada
                });
            }
            catch (Exception)
            {
                MessageBox.Show("Ocurrio un error al abrir el archivo.");
            }
        }

        /// <summary>
        /// Copies the chosen file into the ExpedientesDeterminaciones folder, overwriting any file with the same
        /// name, then records it. The name is stored without its extension and the extension is
        /// stored separately, which matches how btnSeeFilesExpediente rebuilds the path.
        /// </summary>
        private void AddNewFileExp(object sender, RoutedEventArgs e)    // CODIGO INSERTAR ARCHIVO APARTE
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Archivos pdf (*.pdf)|*.pdf|Archivos xml (*.xml)|*.xml|Todos los archivos (*.*)|*.*" // Filtros para el tipo de archivo
            };
            bool? result = openFileDialog.ShowDialog();
            string path="" ;

            // The folder is looked up even when the dialog was cancelled.
            path = ACO_DeterminacionWebManager.GetPathFileBeneficiary(); // Obtener la ruta desde GetPathFileBeneficiary, la carpeta que lee btnSeeFilesExpediente

            if (result == true)
            {
                string filePath = openFileDialog.FileName;

                string nombreCorto = System.IO.Path.GetFileNameWithoutExtension(filePath);// Obtener solo el nombre corto del archivo (sin la extensión)
                string nombreCompleto = Path.GetFileName(filePath);
                string extension = Path.GetExtension(filePath); // Obtener la extensión del archivo
                string newPath = Path.Combine(path, nombreCompleto);

                try
                {
                    File.Copy(filePath, newPath, true); // El `true` sobrescribe si el archivo existe
                    // The copy runs before the insert, so if the insert fails the file stays in
                    // the folder and the list is not refreshed.
                    bool x = _DeterminacionWebManager.InsertFileExtra(nombreCorto, xml_id, id_user, extension);
                    if (x == true)
                    {
                        // Only the extra-files grid is refreshed after an insert.
                        SeedDataArchivosGroupFile();
                        return;
                    }

                    
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error al copiar el archivo: " + ex.Message);
                }
            }
            
        }
    }

}
