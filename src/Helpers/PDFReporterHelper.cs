using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;

namespace BrataVan.Helpers;

/// <summary>
/// Builds a purchase-requisition PDF from the values passed to the constructor and then opens it
/// with the shell's default viewer.
/// </summary>
public class PDFReporterHelper
{
    private string Folio;
    private string SegmentoNegocio;
    private string DateAuth;
    private string UnidadNegocio;
    private string Observation;
    private string SolicitanteNombre;       // Nombre guardado en el modelo
    private string GerenteNombre;
    private string ComprasNombre;
    private string SolicitanteSignaturePath;
    private string GerenteSignaturePath;
    private string ComprasSignaturePath;
    /// <summary>
    /// Each dictionary is one line item and must hold the keys Quantity, UnidadMedida, ProductName
    /// and Motive, or the indexer throws while the rows are written.
    /// </summary>
    private List<Dictionary<string, string>> partidasList = new List<Dictionary<string, string>>();

    public PDFReporterHelper(
       string folio,
       string segmentoNegocio,
       string dateAuth,
       string unidadNegocio,
       string observation,
       string solicitanteSignaturePath,
       string gerenteSignaturePath,
       string comprasSignaturePath,
       List<Dictionary<string, string>> partidasList,
       string solicitanteNombre,
       string gerenteNombre,
       string comprasNombre
   )
    {
        Folio = folio;
        SegmentoNegocio = segmentoNegocio;
        DateAuth = dateAuth;
        UnidadNegocio = unidadNegocio;
        this.partidasList = partidasList;
        Observation = observation;
        SolicitanteSignaturePath = solicitanteSignaturePath;
        GerenteSignaturePath = gerenteSignaturePath;
        ComprasSignaturePath = comprasSignaturePath;
        SolicitanteNombre = solicitanteNombre;
        GerenteNombre = gerenteNombre;
        ComprasNombre = comprasNombre;
    }

    public void CreateRequi_PDF(string filePath)
    {
        // Any failure, including a missing logo or signature image, goes on to the caller. The
        // writer is disposed, so a partial file is not left locked, and it is not opened.
        try
        {
            // Crear el writer y el documento PDF
            using PdfWriter writer = new PdfWriter(filePath);
            PdfDocument pdfDoc = new PdfDocument(writer);
            Document document = new Document(pdfDoc);

            // Fuentes y colores
            PdfFont boldFont = PdfFontFactory.CreateFont("Helvetica-Bold");
            PdfFont regularFont = PdfFontFactory.CreateFont("Helvetica");
            DeviceRgb columnAColor = new DeviceRgb(95, 158, 160);

            // The logo path is built from the FilePath app setting. The string is never empty, so
            // the check below always passes and the logo is required.
            var url = ConfigurationManager.AppSettings["FilePath"] + $"/REQUISICIONES/"+ "assets/logo requisiciones.png";

            DeviceRgb backgroundColor = new DeviceRgb(224, 224, 224);

            // Crear una tabla con dos columnas
            Table headerTable = new Table(UnitValue.CreatePercentArray(new float[] { 4, 1 }));
            headerTable.UseAllAvailableWidth();
            headerTable.SetBorder(new iText.Layout.Borders.SolidBorder(0.1f));

            // Crear el contenido del párrafo
            Paragraph title = new Paragraph("REQUISICIÓN " + UnidadNegocio.ToUpper()).SetFont(boldFont).SetFontSize(14).SetFontColor(ColorConstants.BLACK).SetTextAlignment(TextAlignment.LEFT);
            Paragraph f1 = new Paragraph("").SetFont(regularFont).SetFontSize(10).SetFontColor(ColorConstants.BLACK).SetTextAlignment(TextAlignment.LEFT);
            Cell leftCell = new Cell().Add(title).Add(f1).SetBorder(Border.NO_BORDER);
            headerTable.AddCell(leftCell);

            // Celda derecha (Logo)
            if (!string.IsNullOrEmpty(url))
            {
              
                Image logo = new Image(ImageDataFactory.Create(url));
                logo.SetWidth(50).SetAutoScale(true);
                // Crear una celda para el logo e insertarla en la tabla
                Cell rightCell = new Cell()
                    .Add(logo)
                    .SetBorder(Border.NO_BORDER)  // Sin borde
                    .SetTextAlignment(TextAlignment.RIGHT)  // Alinear a la derecha
                    .SetPaddingTop(5);

                headerTable.AddCell(rightCell);

            }

            // Agregar la tabla al documento
            document.Add(headerTable);

            // Agregar espacio
            document.Add(new Paragraph(""));

            // Agregar encabezado
            Paragraph header = new Paragraph("REQUISICION").SetFont(boldFont).SetFontSize(12);
            document.Add(header);

            // Información de la tabla
            Table infoTable = new Table(UnitValue.CreatePercentArray(new float[] { 1, 1 }));
            infoTable.UseAllAvailableWidth();
            infoTable.SetMarginBottom(10f); // Margen inferior para separar del siguiente contenido

            // Columna izquierda
            Paragraph columnaIzquierda = new Paragraph($"FOLIO REQUISICIÓN: {Folio}\nSEGMENTO NEGOCIO:{SegmentoNegocio}")
            .SetFont(regularFont)
            .SetFontSize(10);
            Cell cellLeft = new Cell().Add(columnaIzquierda).SetBorder(Border.NO_BORDER);
            infoTable.AddCell(cellLeft);

            // Columna derecha
            Paragraph columnaDerecha = new Paragraph($"FECHA SOLICITUD: {DateAuth}\nUNIDAD NEGOCIO: {UnidadNegocio}")
                .SetFont(regularFont)
                .SetFontSize(10);
            Cell cellRight = new Cell().Add(columnaDerecha).SetBorder(Border.NO_BORDER);
            infoTable.AddCell(cellRight);

            // Agregar tabla al documento
            document.Add(infoTable);

            // Salto de línea
            document.Add(new Paragraph(" "));

            // Tabla principal
            Table table = new Table(UnitValue.CreatePercentArray(new float[] { 1, 1, 2, 4 }));
            table.UseAllAvailableWidth();
            table.SetMarginBottom(10f);

            // Encabezados
            AddCellToTable(table, "CANTIDAD", boldFont, columnAColor);
            AddCellToTable(table, "UNIDAD", boldFont, columnAColor);
            AddCellToTable(table, "ARTÍCULO", boldFont, columnAColor);
            AddCellToTable(table, "MOTIVO", boldFont, columnAColor);

            // Filas de datos
            foreach (var partida in partidasList)
            {
                AddCellToTable(table, partida["Quantity"], regularFont);
                AddCellToTable(table, partida["UnidadMedida"], regularFont);
                AddCellToTable(table, partida["ProductName"], regularFont);
                AddCellToTable(table, partida["Motive"], regularFont);
            }

            document.Add(table);

            // Observación
            Table observationTable = new Table(1);
            observationTable.UseAllAvailableWidth();

            Cell observationHeader = new Cell()
                .Add(new Paragraph("Observation"))
                .SetBackgroundColor(backgroundColor)
                .SetFont(boldFont)
                .SetPadding(2);
            observationTable.AddCell(observationHeader);

            Cell observationBody = new Cell()
                .Add(new Paragraph(Observation))
                .SetPadding(5)
                .SetFontSize(10);
            observationTable.AddCell(observationBody);

            document.Add(observationTable);

            // Espacio para firmas
            document.Add(new Paragraph(" "));

            // Firmas
            Table signatureTable = new Table(UnitValue.CreatePercentArray(new float[] { 1, 1, 1 }));
            signatureTable.UseAllAvailableWidth();

            // Se pasan el path y el nombre al método AddSignatureCell
            AddSignatureCell(signatureTable, "SOLICITANTE", SolicitanteNombre, string.IsNullOrWhiteSpace(SolicitanteSignaturePath) ? "" : ConfigurationManager.AppSettings["FilePath"] + SolicitanteSignaturePath);
            AddSignatureCell(signatureTable, "AUTORIZÓ", GerenteNombre, string.IsNullOrWhiteSpace(GerenteSignaturePath) ? "" : ConfigurationManager.AppSettings["FilePath"] + GerenteSignaturePath);

            // Si hay una firma para COMPRAS, la añadimos también con el nombre guardado
            if (!string.IsNullOrWhiteSpace(ComprasSignaturePath))
            {
                AddSignatureCell(signatureTable, "COMPRAS",   ComprasNombre, ConfigurationManager.AppSettings["FilePath"] + ComprasSignaturePath);
            }
            document.Add(signatureTable);

            // Cerrar documento
            document.Close();

            // Abrir archivo generado
            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
        }
        catch (Exception)
        {
            throw;
        }
    }  
    /// <summary>
    /// Adds one centred cell with 9pt text. A background colour is applied only when one is given,
    /// which is how header cells are styled.
    /// </summary>
    private void AddCellToTable(Table table, string text, PdfFont font, DeviceRgb? backgroundColor = null)
    {
        Cell cell = new Cell()
            .Add(new Paragraph(text).SetFont(font).SetFontSize(9))
            .SetTextAlignment(TextAlignment.CENTER)
            .SetPadding(5);

        if (backgroundColor != null)
            cell.SetBackgroundColor(backgroundColor);

        table.AddCell(cell);
    }

    /// <summary>
    /// Agrega una celda de firma a la tabla correspondiente con el nombre guardado.
    /// Se añade una nueva línea debajo de la imagen para mostrar el nombre.
    /// </summary>
    private void AddSignatureCell(Table table, string label, string name, string imagePath)
    {
        Cell cell = new Cell()
            .SetBorder(Border.NO_BORDER)
            .SetTextAlignment(TextAlignment.CENTER);

        // The path has the FilePath prefix only when there is a signature; an empty path (not yet
        // signed) leaves the cell without an image.
        if (!string.IsNullOrEmpty(imagePath))
        {
            // Cargar y agregar la imagen de la firma
            Image image = new Image(ImageDataFactory.Create(imagePath));
            image.SetHeight(50)
                 .SetWidth(100)
                 .SetHorizontalAlignment(HorizontalAlignment.CENTER);
            cell.Add(image);
        }

        // Línea de la etiqueta y línea de "__________________"
        cell.Add(new Paragraph(label).SetFontSize(9));
        cell.Add(new Paragraph("__________________").SetFontSize(9));

        // Agregar el nombre guardado debajo
        cell.Add(new Paragraph(name).SetFontSize(9));

        table.AddCell(cell);
    }

}
// Clase RelayCommandHelper para los comandos
public class RelayCommandHelper<T> : System.Windows.Input.ICommand
{
    private readonly Action<T> _execute;
    private readonly Func<T, bool> _canExecute;

    public RelayCommandHelper(Action<T> execute, Func<T, bool> canExecute = null)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }

    /// <summary>
    /// CanExecute casts the parameter to T. If no predicate is given the command is always enabled.
    /// </summary>
    public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);

    /// <summary>
    /// Exceptions from the action are swallowed so a failing command does not crash the UI.
    /// </summary>
    public void Execute(object parameter)
    {
        try
        {
            _execute((T)parameter);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Tied to CommandManager.RequerySuggested, so WPF re-checks CanExecute on its own input
    /// events.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add { System.Windows.Input.CommandManager.RequerySuggested += value; }
        remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
    }
}
