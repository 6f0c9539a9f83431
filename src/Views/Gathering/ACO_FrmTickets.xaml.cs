/*
 * Shows the rows of a DataTable passed in by the caller in a grid, and opens a row's file with the
 * program that the operating system associates with it.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Logic.Models.Acopio;

namespace BrataVan.Views.Gathering
{
    public partial class ACO_FrmTickets
    {
        private DataTable? folios_tramite;

        public ACO_FrmTickets(DataTable tabla_folios)
        {
            folios_tramite = tabla_folios;
            InitializeComponent();
            LoadFiles();
        }

        private void LoadFiles()
        {
            // Clearing ItemsSource first makes the grid rebind, even when the same view is
            // assigned again.
            dgTickets.ItemsSource = null;
            dgTickets.ItemsSource = folios_tramite.DefaultView;
        }

        private void btnSeeTickets_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                ArchivosDeterminacion archivoDeterminacion = new ArchivosDeterminacion();
                // Each row's button carries that row's DataRowView in Tag; if Tag holds anything
                // else, the cast throws and the catch below handles it.
                DataRowView fila = (DataRowView)btn.Tag;

                if (fila != null)
                {
                    // The full path is "Ruta Archivo", a backslash, then "Nombre Archivo", so
                    // C:\docs and a.pdf give C:\docs\a.pdf. Starting it through the shell launches
                    // the associated application.
                    archivoDeterminacion.Ruta_Archivo = fila["Ruta Archivo"].ToString();
                    archivoDeterminacion.Nombre_Archivo = fila["Nombre Archivo"].ToString();
                }

                // Combinar la ruta del archivo con el nombre para obtener la ruta completa
                string fullPath = archivoDeterminacion.Ruta_Archivo + '\\' + archivoDeterminacion.Nombre_Archivo;
                
                // Crear una instancia de ProcessStartInfo
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = fullPath,  // Ruta completa del archivo
                    UseShellExecute = true // Utilizar el shell del sistema operativo
                };

                // Intentar abrir el archivo
                    Process.Start(startInfo);
                
            }
            catch (Exception)
             {
                // Any failure ends here with one generic message, from a bad Tag to a missing
                // file.
                MessageBox.Show("Ocurrio un error al abrir el archivo.");
             }
        }
    }
}
