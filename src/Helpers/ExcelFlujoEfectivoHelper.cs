/*
 * Builds spreadsheets with EPPlus from finance and production data. Four of the five public
 * exports save the workbook under a constant folder on drive C with a time-stamped name, then open
 * it with the shell's default handler. Each public export creates one ExcelPackage and hands it,
 * or a worksheet from it, to private builders that fill sheets and pass them back; the package is
 * disposed when the export method ends. The balance and payment exports treat wallets 1 and 2 as a
 * pair and append the other wallet's sheets to the same workbook. They return a message string
 * instead of saving when the paired period is missing. One export lays out DataTables at set
 * positions on a single sheet, saves it to a caller-given folder, converts it to PDF and deletes
 * the spreadsheet when the conversion succeeds.
 */
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Logic.Managers;
using Logic.Managers.Produccion;
using Logic.Models;
using Logic.Models.Finance;

namespace BrataVan.Helpers
{

    /// <summary>
    /// Keeps no fields, so each public export builds, saves and disposes its own package, and the
    /// private builders only pass worksheets and packages along as arguments and return values.
    /// </summary>
    public static class ExcelFlujoEfectivoHelper
    {
        /// <summary>
        /// Exports a list of determinations to an Excel file and opens it for viewing.
        /// </summary>
        /// <param name="determinations">List of CtrlLotesDebt objects to export.</param>
        /// <param name="wallet">Wallet object containing company information.</param>
        public static void ExportDeterminations(List<CtrlLotesDebt> determinations, Wallet wallet)
        {
            // EPPlus refuses to create a package until its static license context is set;
            // assigning it at the start of every entry point means callers never need to set it
            // beforehand.
            ExcelPackage.LicenseContext = LicenseContext.NonCommercial;

            using ExcelPackage excelPackage = new ExcelPackage();
            // A single worksheet collects every determination block, so the blocks are stacked
            // vertically and share one row cursor; the sheet name is a prefix followed by today's
            // date in the machine's short-date format.
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("DETERMINACIONES DEL PAGO FRUTA AL: " + DateTime.Now.ToShortDateString());

            // Setting the font on the whole sheet first lets the title, header and summary ranges
            // override only size and weight afterwards.
            worksheet.Cells.Style.Font.Name = "Arial Narrow";
            worksheet.Cells.Style.Font.Size = 12;

            // The title spans columns A to P, the same sixteen columns each determination block
            // uses, so the merged banner sits over the full table width.
            var cell = worksheet.Cells["A1:P1"];
            cell.Merge = true;
            cell.Style.Font.Bold = true;
            cell.Style.Font.Size = 16;
            cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#CCFF66"));
            cell.Value = $"{wallet.Empresa} - {wallet.Name} al {DateTime.Now.ToShortDateString()}";

            // rowInit is the one row cursor for the sheet. Each block takes a header row, one row
            // per cost line, a blank row, four summary rows and a blank spacer. With two cost
            // lines the first block puts its header on row 2, its lines on rows 3 and 4, SUB-TOTAL
            // on row 6 and INCIDENCIAS on row 9, and the next header lands on row 11.
            int rowInit = 2;
            foreach (CtrlLotesDebt determination in determinations)
            {
                // Header styling covers columns 1 to 16 of the current block's first row and is
                // applied again for every determination, since each block repeats its own header.
                var row = worksheet.Cells[rowInit, 1, rowInit, 16];
                row.Style.Font.Bold = true;
                cell.Style.Font.Size = 12;
                row.Style.Border.BorderAround(ExcelBorderStyle.Thin);
                row.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                row.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                row.Style.Fill.PatternType = ExcelFillStyle.Solid;
                row.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FFFF99"));

                worksheet.Cells[rowInit, 1].Value = "FECHA";
                worksheet.Cells[rowInit, 2].Value = "LOTE";
                worksheet.Cells[rowInit, 3].Value = "PRODUCTOR";
                worksheet.Cells[rowInit, 4].Value = "HUERTO";
                worksheet.Cells[rowInit, 5].Value = "ACOPIO";
                worksheet.Cells[rowInit, 6].Value = "PESADA 1";
                worksheet.Cells[rowInit, 7].Value = "PESADA 2";
                worksheet.Cells[rowInit, 8].Value = "PESADA 3";
                worksheet.Cells[rowInit, 9].Value = "DESECHO(KG)";
                worksheet.Cells[rowInit, 10].Value = "DESHIDRATADO(KG)";
                worksheet.Cells[rowInit, 11].Value = "GOLPEADO(KG)";
                worksheet.Cells[rowInit, 12].Value = "MARCADO(KG)";
                worksheet.Cells[rowInit, 13].Value = "MUESTRA(KG)";
                worksheet.Cells[rowInit, 14].Value = "BASURA";
                worksheet.Cells[rowInit, 15].Value = "SUBTOTAL";
                worksheet.Cells[rowInit, 16].Value = "TOTAL";

                // Cost lines are fetched per determination by its CtrlLotesDebt_Id; a
                // determination with none still gets its header row, a blank row and the four
                // summary rows.
                CostoGeneralManager costoGeneralManager = new CostoGeneralManager();
                List<Costo_General> costos_generales = costoGeneralManager.GetAllBy(determination.CtrlLotesDebt_Id);
                // Moving past the header row before the loop puts the first cost line directly
                // under the headers.
                rowInit += 1;
                foreach (Costo_General cg in costos_generales)
                {
                    worksheet.Cells[rowInit, 1].Value = cg.Fecha.ToShortDateString();
                    worksheet.Cells[rowInit, 2].Value = cg.Id_Palletizado.ToString();
                    worksheet.Cells[rowInit, 3].Value = cg.Productor;
                    worksheet.Cells[rowInit, 4].Value = cg.Huerto;
                    worksheet.Cells[rowInit, 5].Value = cg.Acopio;
                    worksheet.Cells[rowInit, 6].Value = cg.Pesada1;
                    worksheet.Cells[rowInit, 7].Value = cg.Pesada2;
                    worksheet.Cells[rowInit, 8].Value = cg.Pesada3;
                    worksheet.Cells[rowInit, 9].Value = cg.KgDese.ToString();
                    worksheet.Cells[rowInit, 10].Value = cg.KgDesh;
                    worksheet.Cells[rowInit, 11].Value = cg.KgGolp;
                    worksheet.Cells[rowInit, 12].Value = cg.KgMarc;
                    worksheet.Cells[rowInit, 13].Value = cg.KgMues;
                    worksheet.Cells[rowInit, 14].Value = cg.DiscountTrash;
                    worksheet.Cells[rowInit, 15].Value = cg.TotalPagarImporteMX;
                    worksheet.Cells[rowInit, 16].Value = cg.TotalPagar;

                    // Each data row gets a thin box around its whole sixteen-column span, not
                    // lines between its cells.
                    var rowCell = worksheet.Cells[rowInit, 1, rowInit, 16];
                    rowCell.Style.Border.BorderAround(ExcelBorderStyle.Thin);
                    rowInit++;
                }

                // Skips one row so the summary block stands apart from the last cost line.
                rowInit++;
                // totalsInit keeps the first summary row so the box drawn after INCIDENCIAS can
                // span all four summary rows.
                int totalsInit = rowInit;
                worksheet.Cells[rowInit, 9].Value = "SUB-TOTAL";
                // The subtotal and the amount to pay come from the determination record itself,
                // not from adding up the cost lines shown above.
                worksheet.Cells[rowInit, 10].Value = determination.TotalPagar;
                rowInit++;
                worksheet.Cells[rowInit, 9].Value = "BASURA";
                // The trash discount, in contrast, is summed from the cost lines listed in this
                // block; an empty list gives 0.
                worksheet.Cells[rowInit, 10].Value = costos_generales.Sum(c => c.DiscountTrash);
                rowInit++;
                worksheet.Cells[rowInit, 9].Value = "TOTAL A PAGAR";
                worksheet.Cells[rowInit, 10].Value = determination.TotalPagarDescuento;
                rowInit++;
                worksheet.Cells[rowInit, 9].Value = "INCIDENCIAS";
                worksheet.Cells[rowInit, 10].Value = determination.Description;
                BorderSelectedRange(worksheet, totalsInit, 9, rowInit, 10);

                // Leaves one blank row before the next block's header; the cursor still points at
                // the INCIDENCIAS row, hence the step of two.
                rowInit += 2;
            }
            // Auto-fit runs once after every block is written, so the widths reflect all rows.
            worksheet.Columns.AutoFit();

            // Builds a file-name stamp from the current-culture date and time by deleting slashes,
            // colons, spaces, dots and the lowercase am/pm markers, leaving only the digits in the
            // culture's own order. Replace is case-sensitive, so only those exact lowercase
            // markers are removed.
            string timeDt = DateTime.Now.ToString().Replace("/", "").Replace(":", "").Replace(" ", "").Replace(".", "").Replace("am", "").Replace("pm", "");
            // Output goes to a constant folder that is created on first use, so SaveAs always has
            // an existing directory to write into.
            string folder = @"C:\DeterminacionesFruta";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string filePath = $@"C:\DeterminacionesFruta\saldos_{timeDt}.xlsx";

            // Save the file
            excelPackage.SaveAs(new FileInfo(filePath));

            // Open the file with the default application
            var processInfo = new ProcessStartInfo
            {
                FileName = filePath,
                UseShellExecute = true
            };
            // UseShellExecute must be true to open a document path with its associated
            // application; with it false, Process.Start would try to run the .xlsx file itself as
            // a program. The package is disposed once the method's using scope ends.
            Process.Start(processInfo);
        }

        /// <summary>
        /// Lays out up to five DataTables on one sheet, placing each at an offset chosen by its
        /// position among the non-empty tables, then saves to the folder given in ruta and converts
        /// the file to PDF. indexCounter advances only for tables that have rows, so an empty table
        /// shifts every later table into the previous slot's layout. Returns one of two status
        /// messages based on the conversion result.
        /// </summary>
        public static string ExportarDeterminacion(List<DataTable> tablas, string ruta)
        {
            ExcelPackage.LicenseContext = LicenseContext.NonCommercial;
            string messageResponse = "";

            using ExcelPackage excelPackage = new ExcelPackage();
            // All five slots share this one sheet; slots 2 to 5 are placed beside or below the
            // first block by moving the shared row cursor back up.
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("DETERMINACIÓN");

            // rowInit is the shared row cursor; after each table it sits two rows below the last
            // data row, and slots 2 and 4 subtract from it so their tables start higher up, beside
            // earlier ones.
            int rowInit = 0;
            int indexCounter = 1;
            int columnInit = 0;
            // rowCategoryInit records where slot 3 begins; slot 5 is positioned relative to it
            // rather than to the cursor.
            int rowCategoryInit = 0;
            // Only slots 1 and 5 write column names; slot 1 relies on this initial true, and slots
            // 2 to 4 turn it off.
            bool enabledHeaders = true;
            string colorHex = "";
            // rowReminders is set in slot 2 to the last data row of slot 1 and anchors the borders
            // and currency block drawn after the loop.
            int rowReminders = 0;
            // rowIncidentInit and rowSubTotal end up as the first and last data rows of slot 4,
            // the range added up into the incidents total.
            int rowIncidentInit = 0;
            int rowSubTotal = 0;
            // rowBonusInit is slot 5's header row; rowBonusFinal ends up one past its last data
            // row.
            int rowBonusInit = 0;
            int rowBonusFinal = 0;
            // These flags record whether a fourth and a fifth non-empty table were present, so
            // their totals and borders are drawn only in that case.
            bool enabledIncident = false;
            bool enabledBonus = false;

            foreach (DataTable tabla in tablas)
            {
                // Empty tables are skipped entirely, without advancing indexCounter.
                if (tabla.Rows.Count > 0)
                {
                    switch (indexCounter)
                    {
                        // Worked layout with 3 rows in slot 1, 1 in slot 2, 6 in slot 3, 2 in slot
                        // 4 and 2 in slot 5: slot 1 writes headers on row 4 from column B and data
                        // on rows 5 to 7, leaving the cursor at 10.
                        case 1:
                            rowInit = 4; //Espacios en blanco
                            columnInit = 2;
                            break;
                        // Slot 2 backs the cursor up by 2, so in the example it starts at row 8 in
                        // column L; rowReminders becomes 7, the last row of slot 1, and the data
                        // lands on row 9 because the cursor still advances past the header row it
                        // does not write.
                        case 2:
                            rowInit = rowInit - 2;
                            rowReminders = rowInit - 1;
                            columnInit = 12;
                            enabledHeaders = false;
                            break;
                        // Slot 3 starts where the cursor stands, row 12 in the example, at column
                        // T; its data on rows 13 to 18 is bold and filled orange.
                        case 3:
                            rowCategoryInit = rowInit;
                            columnInit = 20;
                            enabledHeaders = false;
                            colorHex = "#ED7D31";
                            break;
                        // Slot 4 moves back 8 rows from the cursor, to row 13 in the example (21
                        // minus 8), writes the INCIDENCIAS title there merged across D to F, and
                        // its data starts in column D on row 14.
                        case 4:
                            rowInit = rowInit - 8;
                            rowIncidentInit = rowInit + 1;
                            columnInit = 4;
                            enabledHeaders = false;
                            colorHex = "#F8CBAD";
                            enabledIncident = true;

                            worksheet.Cells[$"D{rowInit}"].Value = "INCIDENCIAS";

                            SetStyleCell($"D{rowInit}:F{rowInit}", colorHex, ref worksheet, true, true, true);
                            break;
                        // Slot 5 is placed from slot 3's start, not from the cursor: 12 plus 2
                        // gives row 14 for its yellow header row in column H, with the
                        // BONIFICACIONES title merged across H to Q on row 13 and data on rows 15
                        // and 16.
                        case 5:
                            rowInit = rowCategoryInit + 2;
                            rowBonusInit = rowInit;
                            columnInit = 8;
                            enabledHeaders = true;
                            colorHex = "#FFFF00";
                            enabledBonus = true;

                            worksheet.Cells[$"H{rowInit - 1}"].Value = "BONIFICACIONES";
                            SetStyleCell($"H{rowInit - 1}:Q{rowInit - 1}", colorHex, ref worksheet, true, true, true);
                            break;
                    }

                    if (enabledHeaders)
                    {
                        for (int i = 0; i < tabla.Columns.Count; i++)
                        {
                            worksheet.Cells[rowInit, i + columnInit].Value = tabla.Columns[i].ColumnName;

                            // Only slot 5's header cells are coloured; through SetColorCell the
                            // true flag also sets Merge on each single cell.
                            if (indexCounter == 5)
                            {
                                SetColorCell(rowInit, i + columnInit, colorHex, ref worksheet, true);
                            }
                        }
                    }

                    // The cursor advances even when headers are off, so slots 2 to 4 start their
                    // data one row below where the cursor stood.
                    rowInit++;

                    // Applied again on every table; column B holds the first column of slot 1 and
                    // gets the day/month/year date format.
                    worksheet.Column(2).Style.Numberformat.Format = "dd/MM/yyyy";

                    // Cell values are copied as they are from each DataRow, so numbers and dates
                    // keep their types rather than becoming text.
                    foreach (DataRow row in tabla.Rows)
                    {
                        for (int i = 0; i < tabla.Columns.Count; i++)
                        {
                            worksheet.Cells[rowInit, i + columnInit].Value = row[i];

                            if (indexCounter == 3)
                            {
                                worksheet.Cells[rowInit, i + columnInit].Style.Font.Bold = true;
                            }

                            // Slots 3 and 4 fill every data cell with their slot colour; slot 3
                            // cells are also bold.
                            if (indexCounter == 3 || indexCounter == 4)
                            {
                                SetColorCell(rowInit, i + columnInit, colorHex, ref worksheet);
                            }
                        }

                        rowInit++;
                    }

                    // rowSubTotal is the last data row of slot 4, row 15 in the example.
                    if (indexCounter == 4)
                    {
                        rowSubTotal = rowInit - 1;
                    }

                    // rowBonusFinal is one past slot 5's last data row, row 17 in the example.
                    if (indexCounter == 5)
                    {
                        rowBonusFinal = rowInit;
                    }

                    // Two rows are added after each table; the offsets that slots 2 and 4 subtract
                    // are measured from this position.
                    rowInit += 2;
                    indexCounter++;
                }
            }

            if (enabledIncident)
            {
                // The incidents total goes one row below slot 4's data: in the example F16 gets
                // SUM(F14:F15), and the medium border frame runs from the title row D13 down to
                // F16.
                worksheet.Cells[$"F{rowSubTotal + 1}"].Formula = $"SUM(F{rowIncidentInit}:F{rowSubTotal})";
                SetStyleCell($"F{rowSubTotal + 1}", "#F8CBAD", ref worksheet, true);
                SetBorders($"D{rowIncidentInit - 1}:F{rowSubTotal + 1}", ref worksheet);
            }

            if (enabledBonus)
            {
                // The bonus total sits one blank row below the data: in the example Q18 gets
                // SUM(Q15:Q16), while the border frame H13:Q16 stops at the last data row and
                // leaves the total outside it.
                worksheet.Cells[$"Q{rowBonusFinal + 1}"].Formula = $"SUM(Q{rowBonusInit + 1}:Q{rowBonusFinal - 1})";
                SetBorders($"H{rowBonusInit - 1}:Q{rowBonusFinal - 1}", ref worksheet);
            }

            // The DETERMINACIÓN title is merged over H2:K2, bold and centred by SetStyleCell, then
            // enlarged to 14 points.
            worksheet.Cells["H2:K2"].Value = "DETERMINACIÓN";
            SetStyleCell($"H2:K2", "#FFFFFF", ref worksheet, true, true, true);
            worksheet.Cells["H2:K2"].Style.Font.Size = 14;

            // Row 4 is styled as slot 1's header row whatever it holds: B to S green, T to V
            // orange, 30 points high, bold and centred.
            SetStyleCell($"B4:S4", "#C6E0B4", ref worksheet, true, false, true);
            SetStyleCell($"T4:V4", "#ED7D31", ref worksheet, true, false, true);
            worksheet.Row(4).Height = 30;
            var rangeHeaders = worksheet.Cells["B4:V4"];
            rangeHeaders.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            rangeHeaders.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            rangeHeaders.Merge = false;
            rangeHeaders.Style.Font.Bold = true;
            SetBorders($"B4:V4", ref worksheet);
            // Outlines every cell of slot 1's data, from B5 to column V down to rowReminders; in
            // the example that is B5:V7.
            SetBorders($"B5:V{rowReminders}", ref worksheet);
            // In the example this frames L9:Q9, the first data row of slot 2.
            SetBorders($"L{rowReminders + 2}:Q{rowReminders + 2}", ref worksheet);
            // This six-row window starts six rows below slot 1's last row, which matches slot 3's
            // data only when slot 2 has one row, as in the example (T13:U18).
            SetBorders($"T{rowReminders + 6}:U{rowReminders + 11}", ref worksheet);


            // Cells in that window whose displayed text parses as a decimal in the current culture
            // are turned into numbers, so the currency format below applies to them; text that
            // does not parse stays as it is.
            foreach (ExcelRangeBase cell in worksheet.Cells[$"T{rowReminders + 6}:U{rowReminders + 11}"])
            {
                if (decimal.TryParse(cell.Text, out decimal numericValue))
                {
                    cell.Value = numericValue;
                }
            }
            worksheet.Cells[$"T{rowReminders + 6}:U{rowReminders + 11}"].Style.Numberformat.Format = "$#,##0.00";

            worksheet.Cells[$"T{rowReminders + 6}:U{rowReminders + 11}"].Style.Font.Size = 12;

            worksheet.Cells[$"T{rowReminders + 6}:U{rowReminders + 11}"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

            // Whole columns F, Q and T to V get the currency format, covering the incidents total
            // in F, the bonus total in Q, slot 3's columns and any slot 1 cells that fall in those
            // columns.
            worksheet.Cells["F:F"].Style.Numberformat.Format = "$#,##0.00";
            worksheet.Cells["Q:Q"].Style.Numberformat.Format = "$#,##0.00";
            worksheet.Cells["T:V"].Style.Numberformat.Format = "$#,##0.00";

            // The title already written at H2 guarantees a non-null Dimension, so auto-fit covers
            // the used range even when every table was empty.
            var rangeCustom = worksheet.Cells[worksheet.Dimension.Address];
            rangeCustom.AutoFitColumns();


            //Print Excel Settings
            worksheet.PrinterSettings.Orientation = eOrientation.Landscape;

            // Ajusta a una página ancha si es necesario
            worksheet.PrinterSettings.FitToPage = true;
            worksheet.PrinterSettings.FitToWidth = 1;  // 1 página de ancho
            worksheet.PrinterSettings.FitToHeight = 0; // 0 significa que se ajustará tantas páginas como sean necesarias en altura


            string folderPath = ruta;  // Ruta de la carpeta
            string fileName = "DETERMINACION.xlsx";  // Nombre del archivo
            string excelFile = Path.Combine(folderPath, fileName);  // Ruta completa del archivo Excel
            // The file name is constant, so each call writes DETERMINACION.xlsx into ruta and the
            // PDF gets the same base name.
            excelPackage.SaveAs(new FileInfo(excelFile));
            string excelPath = excelFile;  // Ruta del archivo Excel
            string pdfPath = Path.ChangeExtension(excelPath, ".pdf");  // Ruta del archivo PDF

            // The converter takes the saved spreadsheet path and the target PDF path, and its
            // result is used as a success flag.
            RendimientosLote.Class1 exportExcel = new RendimientosLote.Class1();
            var resultPDF = exportExcel.ExportarExcelaPDF(excelPath, pdfPath);

            // On success the spreadsheet is deleted so only the PDF stays in ruta, and the
            // returned text is the success message; on failure the spreadsheet is kept and the
            // error text is returned.
            if (resultPDF)
            {
                if (File.Exists(excelFile))
                {
                    File.Delete(excelFile);
                    messageResponse += $"\nArchivo Excel eliminado: {excelFile}";
                }
                messageResponse = "Archivo Guardado Exitosamente!";
            }
            else
            {
                messageResponse = "Error al generar PDF!";
            }

            return messageResponse;
        }

        /// <summary>
        /// Checks if a file is currently in use by another process.
        /// </summary>
        /// <param name="filePath">Path of the file to check.</param>
        /// <returns>True if the file is in use, otherwise false.</returns>
        private static bool IsFileOpen(string filePath)
        {
            // A missing file counts as not open, so callers can go ahead and write it.
            if (!File.Exists(filePath))
                return false; // The file doesn't exist, so it's not open

            try
            {
                // Asking for read-write access with FileShare.None raises an IOException when
                // another handle is open, which is read as in use; when the open succeeds the
                // stream is closed at once.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false; // The file is not open
                }
            }
            catch (IOException)
            {
                return true; // The file is open in another process
            }
        }

        /// <summary>
        /// Fills the range with a solid colour, sets merge and bold from the flags, and centres it
        /// horizontally when asked.
        /// </summary>
        private static void SetStyleCell(string rangeCell, string colorHex, ref ExcelWorksheet worksheet, bool IsBold = false, bool IsMerge = false, bool IsCentered = false)
        {
            worksheet.Cells[rangeCell].Style.Fill.PatternType = ExcelFillStyle.Solid;
            worksheet.Cells[rangeCell].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml(colorHex));
            // Merge is assigned on every call, so passing IsMerge false unmerges a range that was
            // merged before.
            worksheet.Cells[rangeCell].Merge = IsMerge;
            worksheet.Cells[rangeCell].Style.Font.Bold = IsBold;

            // Centring is only ever added; passing false leaves any existing horizontal alignment
            // unchanged.
            if (IsCentered)
            {
                worksheet.Cells[rangeCell].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// Sets medium borders on all four sides of every cell in the range, so the range also gets
        /// lines between its cells, unlike BorderSelectedRange, which draws only the outer edge.
        /// </summary>
        private static void SetBorders(string rangeCell, ref ExcelWorksheet worksheet)
        {
            var rangeAllCell = worksheet.Cells[rangeCell];

            rangeAllCell.Style.Border.Top.Style = ExcelBorderStyle.Medium;
            rangeAllCell.Style.Border.Left.Style = ExcelBorderStyle.Medium;
            rangeAllCell.Style.Border.Right.Style = ExcelBorderStyle.Medium;
            rangeAllCell.Style.Border.Bottom.Style = ExcelBorderStyle.Medium;
        }

        /// <summary>
        /// Fills one cell, addressed by row and then column index through the startRow and endRow
        /// parameters, with a solid colour; the last flag is written to Merge and changes no font
        /// setting.
        /// </summary>
        private static void SetColorCell(int startRow, int endRow, string colorHex, ref ExcelWorksheet worksheet, bool IsBold = false)
        {
            worksheet.Cells[startRow, endRow].Style.Fill.PatternType = ExcelFillStyle.Solid;
            worksheet.Cells[startRow, endRow].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml(colorHex));
            worksheet.Cells[startRow, endRow].Merge = IsBold;
        }

        /// <summary>
        /// Message shown when the paired wallet has no payment period with the same dates.
        /// </summary>
        private static string NoPairedPeriod(Wallet wallet) => $"La cartera {wallet.Name} no tiene un periodo de pago con las mismas fechas.";

        /// <summary>
        /// Exports a list of debts to an Excel file and opens it for viewing.
        /// </summary>
        /// <param name="debts">List of debts to export.</param>
        /// <returns>null, or the message to show when the paired wallet has no period with the same dates.</returns>
        public static string ExportSaldosExcel(List<Debt> debts, List<CtrlScheduledPayment> payments, Wallet wallet, PeriodPayment periodPayment, double estimatedAmount = 0)
        {
            ExcelPackage.LicenseContext = LicenseContext.NonCommercial;

            using ExcelPackage excelPackage = new ExcelPackage();

            // The requested wallet's balance and scheduled-payment sheets are added first, so they
            // come first in the workbook.
            GetWorkBookSaldos(excelPackage, debts, payments, wallet, periodPayment);

            // Wallets with IDs 1 and 2 are exported together: either one also appends the other's
            // sheets, using that wallet's period looked up with the same PeriodPayment_ID. Any
            // other wallet ID gets only its own two sheets.
            if (wallet.Wallet_ID == 1)
            {
                FIN_PeriodPaymentManager periodManager = new FIN_PeriodPaymentManager();
                FIN_DebtManager debtManager = new FIN_DebtManager();
                FIN_CtrlScheduledPaymentManager scheduledPaymentManager = new FIN_CtrlScheduledPaymentManager();
                FIN_WalletManager walletManager = new FIN_WalletManager();

                var walletPago = walletManager.Get(2);

                var periodPago = periodManager.Get(walletPago.Wallet_ID, periodPayment.PeriodPayment_ID);
                // When the paired wallet has no matching period the method returns the message
                // before saving; the sheets built so far are discarded with the package.
                if (periodPago == null) return NoPairedPeriod(walletPago);

                // The paired wallet's debts are read from the manager here rather than taken from
                // the caller.
                List<Debt> debtsPago = debtManager.GetAllBy_v2(walletPago.Wallet_ID);
                // The paired wallet's scheduled payments, with the bank data its providers have in it.
                List<CtrlScheduledPayment> ctrlScheduledPaymentsPago = scheduledPaymentManager.GetAllBy_v2(periodPago.PeriodPayment_ID, walletPago.Wallet_ID);

                // Called on the same package, so it adds two more sheets; their names must differ
                // from the first wallet's because worksheet names are unique within a package.
                GetWorkBookSaldos(excelPackage, debtsPago, ctrlScheduledPaymentsPago, walletPago, periodPago);
            }
            else if (wallet.Wallet_ID == 2)
            {
                FIN_PeriodPaymentManager periodManager = new FIN_PeriodPaymentManager();
                FIN_DebtManager debtManager = new FIN_DebtManager();
                FIN_CtrlScheduledPaymentManager scheduledPaymentManager = new FIN_CtrlScheduledPaymentManager();
                FIN_WalletManager walletManager = new FIN_WalletManager();

                var walletSaldos = walletManager.Get(1);

                var periodSaldos = periodManager.Get(walletSaldos.Wallet_ID, periodPayment.PeriodPayment_ID);
                if (periodSaldos == null) return NoPairedPeriod(walletSaldos);

                List<Debt> debtSaldos = debtManager.GetAllBy_v2(walletSaldos.Wallet_ID);
                List<CtrlScheduledPayment> ctrlScheduledPaymentsSaldos = scheduledPaymentManager.GetAllBy_v2(periodSaldos.PeriodPayment_ID, walletSaldos.Wallet_ID);

                GetWorkBookSaldos(excelPackage, debtSaldos, ctrlScheduledPaymentsSaldos, walletSaldos, periodSaldos);
            }

            string timeDt = DateTime.Now.ToString().Replace("/", "").Replace(":", "").Replace(" ", "").Replace(".", "").Replace("am", "").Replace("pm", "");
            string folder = @"C:\SaldosProveedores";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string filePath = $@"C:\SaldosProveedores\saldos_{timeDt}.xlsx";

            // Save the file
            excelPackage.SaveAs(new FileInfo(filePath));

            // Open the file with the default application
            var processInfo = new ProcessStartInfo
            {
                FileName = filePath,
                UseShellExecute = true
            };
            Process.Start(processInfo);
            // null tells the caller the file was saved and opened.
            return null;
        }

        /// <summary>
        /// Exports a list of payments to an Excel file and opens it for viewing.
        /// </summary>
        /// <param name="payments">List of payments to export.</param>
        /// <returns>null, or the message to show when the paired wallet has no period with the same dates.</returns>
        public static string ExportPagosExcel(List<CtrlScheduledPayment> payments, PeriodPayment period, Wallet wallet, double estimadoPago = 0)
        {
            ExcelPackage.LicenseContext = LicenseContext.NonCommercial;

            // Create an Excel file
            using ExcelPackage excelPackage = new ExcelPackage();

            // estimadoPago only reaches the requested wallet's MXN sheet; the paired wallet's
            // sheets use the default of 0.
            GetWorkBookPagos(excelPackage, payments, period, wallet, estimadoPago);

            // Same 1 and 2 pairing as the balance export: the other wallet's MXN and USD sheets
            // are appended after this wallet's.
            if (wallet.Wallet_ID == 1)
            {
                FIN_PeriodPaymentManager periodManager = new FIN_PeriodPaymentManager();
                FIN_CtrlScheduledPaymentManager scheduledPaymentManager = new FIN_CtrlScheduledPaymentManager();
                FIN_WalletManager walletManager = new FIN_WalletManager();

                var walletP = walletManager.Get(2);

                var periodP = periodManager.Get(walletP.Wallet_ID, period.PeriodPayment_ID);
                if (periodP == null) return NoPairedPeriod(walletP);

                // Same pairing as ExportSaldosExcel, and here too the scheduled payments are read
                // with the paired wallet's ID.
                List<CtrlScheduledPayment> scheduledPaymentsP = scheduledPaymentManager.GetAllBy_v2(periodP.PeriodPayment_ID, walletP.Wallet_ID);

                GetWorkBookPagos(excelPackage, scheduledPaymentsP, periodP, walletP);
            }
            else if (wallet.Wallet_ID == 2)
            {
                FIN_PeriodPaymentManager periodManager = new FIN_PeriodPaymentManager();
                FIN_CtrlScheduledPaymentManager scheduledPaymentManager = new FIN_CtrlScheduledPaymentManager();
                FIN_WalletManager walletManager = new FIN_WalletManager();

                var walletP = walletManager.Get(1);

                var periodP = periodManager.Get(walletP.Wallet_ID, period.PeriodPayment_ID);
                if (periodP == null) return NoPairedPeriod(walletP);

                List<CtrlScheduledPayment> scheduledPaymentsP = scheduledPaymentManager.GetAllBy_v2(periodP.PeriodPayment_ID, walletP.Wallet_ID);

                GetWorkBookPagos(excelPackage, scheduledPaymentsP, periodP, walletP);
            }

            string timeDt = DateTime.Now.ToString().Replace("/", "").Replace(":", "").Replace(" ", "").Replace(".", "").Replace("am", "").Replace("pm", "");
            string folder = @"C:\PagosProveedores";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string filePath = $@"C:\PagosProveedores\pagos_{timeDt}.xlsx";

            // Save the file
            excelPackage.SaveAs(new FileInfo(filePath));

            // Open the file with the default application
            var processInfo = new ProcessStartInfo
            {
                FileName = filePath,
                UseShellExecute = true
            };
            Process.Start(processInfo);
            // Returning null signals that the file was written and opened.
            return null;
        }

        /// <summary>
        /// Exports the cash flow information to an Excel file.
        /// </summary>
        public static void ExportCashFlow()
        {
            ExcelPackage.LicenseContext = LicenseContext.NonCommercial;

            using ExcelPackage excelPackage = new ExcelPackage();
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("LIQUIDEZ");

            // Every label and amount on this sheet is a literal inside
            // ExportCompanyLiquiditySheet; nothing is read from data.
            worksheet = ExportCompanyLiquiditySheet(worksheet);

            string timeDt = DateTime.Now.ToString().Replace("/", "").Replace(":", "").Replace(" ", "").Replace(".", "").Replace("am", "").Replace("pm", "");
            string folder = @"C:\FlujoEfectivo";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string filePath = $@"C:\FlujoEfectivo\flujo_{timeDt}.xlsx";

            // Save the file
            excelPackage.SaveAs(new FileInfo(filePath));

            // Open the file with the default application
            var processInfo = new ProcessStartInfo
            {
                FileName = filePath,
                UseShellExecute = true
            };
            Process.Start(processInfo);

            // Written to the process console, which is only visible when one is attached.
            Console.WriteLine("Excel file created successfully!");
        }

        /// <summary>
        /// Generates an Excel workbook with debt information and payment details.
        /// </summary>
        /// <param name="debts">List of debts to include in the Excel sheet.</param>
        /// <param name="payments">List of payments to include in the Excel sheet.</param>
        /// <param name="wallet">Wallet object containing the company name.</param>
        /// <returns>An Excel package with the generated worksheets.</returns>
        private static ExcelPackage GetWorkBookSaldos(ExcelPackage excelPackage, List<Debt> debts, List<CtrlScheduledPayment> payments, Wallet wallet, PeriodPayment periodPayment)
        {
            // The words are removed case-sensitively and the spaces kept; for example "Cartera
            // proveedores" becomes " proveedores", so the sheet name ends in a double space before
            // PROVEEDORES.
            string walletName = wallet.Name.Replace("Cartera", "").Replace("Pago", "");

            // Add a worksheet to the Excel file
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("SALDO AL DIA DE HOY " + walletName.ToUpper());
            // Each scheduled payment becomes a Debt flagged IsPayment, so the balance sheet lists
            // it among the debts with a blue fill. RFC is not copied, so these entries sort ahead
            // of same-provider debts that have an RFC.
            List<Debt> debtsPagos = payments.Select(p => new Debt()
            {
                TotalMXN = p.TotalMXN,
                TotalUSD = p.TotalUSD,
                ProviderName = p.ProviderName,
                Folio = p.Folio,
                DateFactura = p.DateFactura,
                ConceptCustom = p.ConceptCustom,
                Moneda = p.Moneda,
                IsPayment = true,
                segmentoNegocio = p.segmentoNegocio,
                UsuarioAutoriza = p.UsuarioAutoriza
            }).ToList();

            // AddRange changes the caller's list, so after this call the list passed in also holds
            // one extra entry per scheduled payment.
            debts.AddRange(debtsPagos);
            worksheet = ExportDebtSheet(debts, worksheet, wallet, periodPayment);
            ExcelWorksheet worksheetPayments = excelPackage.Workbook.Worksheets.Add("PAGOS PROGRAMADOS " + walletName.ToUpper());
            // The second sheet lists the scheduled payments on their own, without the discount and
            // bank columns.
            worksheetPayments = ExportBillPayedWithoutDiscountSheet(payments, worksheetPayments, wallet, periodPayment);

            return excelPackage;
        }

        /// <summary>
        /// Generates an Excel workbook with discounted payment information.
        /// </summary>
        /// <param name="payments">List of discounted payments to include in the Excel sheet.</param>
        /// <returns>An Excel package with the generated worksheet.</returns>
        private static ExcelPackage GetWorkBookPagos(ExcelPackage excelPackage, List<CtrlScheduledPayment> payments, PeriodPayment period, Wallet wallet, double estimadoPago = 0)
        {
            // The report date is ten days after the period start. If that spills into the next
            // year and WeekNumber is not 1, it is clamped to 31 December of the start year. A
            // start five days before year end would land five days into January and becomes 31
            // December, while a mid-year start just moves ten days forward.
            DateTime dateFinish = period.DateInit.AddDays(10);
            if (dateFinish.Year > period.DateInit.Year && period.WeekNumber != 1)
            {
                dateFinish = new DateTime(period.DateInit.Year, 12, 31);
            }

            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("Pagos " + wallet.Name.Replace("Cartera", "").Replace(" ", "") + " MXN " + dateFinish.ToShortDateString());
            // Payments are split by which total is positive: one with both totals above zero
            // appears on both sheets, and one with neither on none.
            worksheet = ExportBillPayedWithDiscountSheet(payments.Where(p => p.TotalMXN > 0).ToList(), worksheet, "MXN", dateFinish, wallet, estimadoPago);
            ExcelWorksheet worksheetUSD = excelPackage.Workbook.Worksheets.Add("Pagos " + wallet.Name.Replace("Cartera", "").Replace(" ", "") + " USD " + dateFinish.ToShortDateString());
            worksheetUSD = ExportBillPayedWithDiscountSheet(payments.Where(p => p.TotalUSD > 0).ToList(), worksheetUSD, "USD", dateFinish, wallet);

            return excelPackage;
        }

        /// <summary>
        /// Fills an Excel worksheet with debt information.
        /// </summary>
        /// <param name="debts">List of debts to include in the Excel sheet.</param>
        /// <returns>The worksheet with the debt information.</returns>
        private static ExcelWorksheet ExportDebtSheet(List<Debt> debts, ExcelWorksheet worksheet, Wallet wallet, PeriodPayment periodPayment)
        {
            // Format headers
            worksheet.Cells.Style.Font.Name = "Arial Narrow";
            worksheet.Cells.Style.Font.Size = 12;

            // Six columns, A to F: date, invoice, provider, MXN total, USD total and payment
            // concept.
            string cellGeneral = "A1:F1";
            int columnCount = 6;

            // Same report-date rule as GetWorkBookPagos: ten days after the period start, clamped
            // to 31 December when it spills into the next year and the week number is not 1.
            DateTime dateFinish = periodPayment.DateInit.AddDays(10);
            if (dateFinish.Year > periodPayment.DateInit.Year && periodPayment.WeekNumber != 1)
            {
                dateFinish = new DateTime(periodPayment.DateInit.Year, 12, 31);
            }

            var cell = worksheet.Cells[cellGeneral];
            cell.Merge = true;
            cell.Style.Font.Bold = true;
            cell.Style.Font.Size = 16;
            cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#CCFF66"));
            cell.Value = $"{wallet.Empresa} - {wallet.Name} al {dateFinish.ToShortDateString()}";

            var row = worksheet.Cells[2, 1, 2, columnCount];
            row.Style.Font.Bold = true;
            row.Style.Font.Size = 12;
            row.Style.Border.BorderAround(ExcelBorderStyle.Thin);
            row.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            row.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            row.Style.Fill.PatternType = ExcelFillStyle.Solid;
            row.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FFFF99"));
            worksheet.Cells[2, 1].Value = "FECHA";
            worksheet.Cells[2, 2].Value = "FACTURA";
            worksheet.Cells[2, 3].Value = "PROVEEDOR";
            worksheet.Cells[2, 4].Value = "Total MXN";
            worksheet.Cells[2, 5].Value = "Total USD";
            worksheet.Cells[2, 6].Value = "CONCEPTO DE PAGO";

            // Adjust column widths
            worksheet.Column(1).AutoFit();
            worksheet.Column(2).AutoFit();
            worksheet.Column(3).Width = 60;
            worksheet.Column(6).Width = 85;
            worksheet.Column(7).AutoFit();
            worksheet.Column(8).AutoFit();

            // Add data to worksheet
            int row2 = 3;
            // Sorting by Moneda first groups the currencies, then provider, RFC and folio. Because
            // debts is reassigned, the sorted copy feeds the rows and totals while the caller's
            // list keeps its order.
            debts = debts.OrderBy(d => d.Moneda).ThenBy(d => d.ProviderName).ThenBy(d => d.RFC).ThenBy(p => p.Folio).ToList();
            foreach (Debt debt in debts)
            {
                // Rows that came from scheduled payments are shaded light blue to tell them apart
                // from real debts.
                if (debt.IsPayment)
                {
                    worksheet.Cells[row2, 1, row2, columnCount].Style.Fill.PatternType = ExcelFillStyle.Solid;
                    worksheet.Cells[row2, 1, row2, columnCount].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#bee2f7"));
                }

                worksheet.Cells[row2, 1].Value = debt.DateFactura.ToShortDateString();
                worksheet.Cells[row2, 2].Value = debt.Folio;
                worksheet.Cells[row2, 3].Style.WrapText = true;
                worksheet.Cells[row2, 3].Value = debt.ProviderName;
                worksheet.Cells[row2, 4].Style.Numberformat.Format = "#,##0.00";
                // Zero or negative amounts are written as empty strings, which the SUM formula
                // below skips, so only positive totals are added up.
                worksheet.Cells[row2, 4].Value = debt.TotalMXN > 0 ? debt.TotalMXN : string.Empty;
                worksheet.Cells[row2, 5].Style.Numberformat.Format = "#,##0.00";
                worksheet.Cells[row2, 5].Value = debt.TotalUSD > 0 ? debt.TotalUSD : string.Empty;
                worksheet.Cells[row2, 6].Style.WrapText = true;
                worksheet.Cells[row2, 6].Value = debt.ConceptCustom;

                for (int i = 1; i <= columnCount; i++)
                {
                    worksheet.Cells[row2, i].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                }

                row2++;
            }

            // The total row's fill and border cover columns C and D only (columns 3 to columnCount
            // minus 2).
            var rowLastCell = worksheet.Cells[row2, 3, row2, columnCount - 2];
            row.Style.Font.Bold = true;
            rowLastCell.Style.Font.Size = 12;
            rowLastCell.Style.Border.BorderAround(ExcelBorderStyle.Thin);
            rowLastCell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            rowLastCell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            rowLastCell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            rowLastCell.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FFFF99"));
            worksheet.Cells[row2, 3].Value = "TOTAL";
            worksheet.Cells[row2, 4].Style.Numberformat.Format = "#,##0.00";
            // These computed sums are written first; the formulas assigned further down take over
            // the same cells.
            worksheet.Cells[row2, 4].Value = debts.Sum(d => d.TotalMXN);
            worksheet.Cells[row2, 5].Style.Numberformat.Format = "#,##0.00";
            worksheet.Cells[row2, 5].Value = debts.Sum(d => d.TotalUSD);

            // Widths set here override the values from any earlier auto-fit of columns D and E.
            worksheet.Column(4).Width = 15;
            worksheet.Column(5).Width = 12;

            // The SUM runs from row 3 to the last data row; with no debts row2 is 3, so the range
            // D3:D2 reaches back to the header, whose text SUM ignores, giving 0.
            worksheet.Cells[row2, 4].Formula = $"SUM(D3:D{(row2 - 1)})";
            worksheet.Cells[row2, 5].Formula = $"SUM(E3:E{(row2 - 1)})";

            // Adjust column widths
            worksheet.Column(7).AutoFit();
            worksheet.Column(8).AutoFit();

            // Page setup for printing
            worksheet.PrinterSettings.PrintArea = worksheet.Cells[$"A1:F{row2}"];
            // The print area runs from A1 to column F of the totals row, in portrait, scaled to
            // one page wide.
            worksheet.PrinterSettings.Orientation = eOrientation.Portrait;
            worksheet.PrinterSettings.FitToPage = true;
            worksheet.PrinterSettings.FitToWidth = 1; // 1 page wide

            return worksheet;
        }

        /// <summary>
        /// Lists the scheduled payments as they are, without discounts or bank data. The two wallet
        /// names compared below widen every range from six to eight columns and add the requesting
        /// department and the authorising person.
        /// </summary>
        private static ExcelWorksheet ExportBillPayedWithoutDiscountSheet(List<CtrlScheduledPayment> payments, ExcelWorksheet worksheet, Wallet wallet, PeriodPayment periodPayment)
        {
            // Format headers
            worksheet.Cells.Style.Font.Name = "Arial Narrow";
            worksheet.Cells.Style.Font.Size = 12;

            // Report date computed as in ExportDebtSheet.
            DateTime dateFinish = periodPayment.DateInit.AddDays(10);
            if (dateFinish.Year > periodPayment.DateInit.Year && periodPayment.WeekNumber != 1)
            {
                dateFinish = new DateTime(periodPayment.DateInit.Year, 12, 31);
            }

            var cell = worksheet.Cells["A1:F1"];
            // The name check is an exact, case-sensitive string comparison; any other wallet name
            // keeps the six-column layout.
            if (wallet.Name.Equals("Cartera proveedores") || wallet.Name.Equals("Cartera proyectos"))
                cell = worksheet.Cells["A1:H1"];

            cell.Merge = true;
            cell.Style.Font.Bold = true;
            cell.Style.Font.Size = 16;
            cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#CCFF66"));
            cell.Value = $"{wallet.Empresa} - {wallet.Name} al {dateFinish.ToShortDateString()}";

            var row = worksheet.Cells[2, 1, 2, 6];
            if (wallet.Name.Equals("Cartera proveedores") || wallet.Name.Equals("Cartera proyectos")) row = worksheet.Cells[2, 1, 2, 8];
            row.Style.Font.Bold = true;
            row.Style.Font.Size = 12;
            row.Style.Border.BorderAround(ExcelBorderStyle.Thin);
            row.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            row.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            row.Style.Fill.PatternType = ExcelFillStyle.Solid;
            row.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FFFF99"));
            worksheet.Cells[2, 1].Value = "FECHA";
            worksheet.Cells[2, 2].Value = "FACTURA";
            worksheet.Cells[2, 3].Value = "PROVEEDOR";
            worksheet.Cells[2, 4].Value = "Total MXN";
            worksheet.Cells[2, 5].Value = "Total USD";
            worksheet.Cells[2, 6].Value = "CONCEPTO DE PAGO";

            if (wallet.Name.Equals("Cartera proveedores") || wallet.Name.Equals("Cartera proyectos"))
            {
                worksheet.Column(7).Width = 25;
                worksheet.Cells[2, 7].Style.WrapText = true;
                worksheet.Cells[2, 7].Value = "DEPTO QUE SOLICITA";
                worksheet.Column(8).Width = 45;
                worksheet.Cells[2, 8].Style.WrapText = true;
                worksheet.Cells[2, 8].Value = "PERSONA AUTORIZA";
            }

            // Adjust column widths
            worksheet.Column(1).AutoFit();
            worksheet.Column(2).AutoFit();
            worksheet.Column(3).Width = 60;
            worksheet.Column(6).Width = 85;

            // Add data to worksheet
            int row2 = 3;
            // OrderByDescending on a bool puts MXN payments first, because true sorts after false
            // and descending order reverses that; provider, RFC and folio follow.
            payments = payments.OrderByDescending(p => p.Moneda == "MXN").ThenBy(p => p.ProviderName).ThenBy(p => p.RFC).ThenBy(p => p.Folio).ToList();
            foreach (CtrlScheduledPayment payment in payments)
            {
                worksheet.Cells[row2, 1].Value = payment.DateFactura.ToShortDateString();
                worksheet.Cells[row2, 2].Value = payment.Folio;
                worksheet.Cells[row2, 3].Style.WrapText = true;
                worksheet.Cells[row2, 3].Value = payment.ProviderName;
                worksheet.Cells[row2, 4].Style.Numberformat.Format = "#,##0.00";
                worksheet.Cells[row2, 4].Value = payment.TotalMXN > 0 ? payment.TotalMXN : string.Empty;
                worksheet.Cells[row2, 5].Style.Numberformat.Format = "#,##0.00";
                worksheet.Cells[row2, 5].Value = payment.TotalUSD > 0 ? payment.TotalUSD : string.Empty;
                worksheet.Cells[row2, 6].Style.WrapText = true;
                worksheet.Cells[row2, 6].Value = payment.ConceptCustom;
                if (wallet.Name.Equals("Cartera proveedores") || wallet.Name.Equals("Cartera proyectos"))
                {
                    worksheet.Cells[row2, 7].Style.WrapText = true;
                    worksheet.Cells[row2, 7].Value = payment.segmentoNegocio;
                    worksheet.Cells[row2, 8].Style.WrapText = true;
                    worksheet.Cells[row2, 8].Value = payment.UsuarioAutoriza;
                }

                // maxColumn matches the header width, so each data row's cell borders reach the
                // last visible column.
                int maxColumn = 6;
                if (wallet.Name.Equals("Cartera proveedores") || wallet.Name.Equals("Cartera proyectos")) maxColumn = 8;
                for (int i = 1; i <= maxColumn; i++)
                {
                    worksheet.Cells[row2, i].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                }

                row2++;
            }

            // The total row's styling spans C to E; the totals themselves go into D and E.
            var rowLastCell = worksheet.Cells[row2, 3, row2, 5];
            rowLastCell.Style.Font.Bold = true;
            rowLastCell.Style.Font.Size = 12;
            rowLastCell.Style.Border.BorderAround(ExcelBorderStyle.Thin);
            rowLastCell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            rowLastCell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            rowLastCell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            rowLastCell.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FFFF99"));
            worksheet.Cells[row2, 3].Value = "TOTAL";
            worksheet.Cells[row2, 4].Style.Numberformat.Format = "#,##0.00";
            worksheet.Cells[row2, 4].Value = payments.Sum(d => d.TotalMXN);
            worksheet.Cells[row2, 5].Style.Numberformat.Format = "#,##0.00";
            worksheet.Cells[row2, 5].Value = payments.Sum(d => d.TotalUSD);

            worksheet.Column(4).Width = 15;
            worksheet.Column(5).Width = 12;

            // The formulas take over the cells holding the computed sums written just above; with
            // an empty list the range reaches back to the header row and yields 0.
            worksheet.Cells[row2, 4].Formula = $"SUM(D3:D{(row2 - 1)})";
            worksheet.Cells[row2, 5].Formula = $"SUM(E3:E{(row2 - 1)})";

            // Page setup for printing
            worksheet.PrinterSettings.PrintArea = worksheet.Cells[1, 1, row2, cell.End.Column];
            // The print area uses the title range's last column, so it is A to F or A to H
            // depending on the wallet.
            worksheet.PrinterSettings.Orientation = eOrientation.Portrait;
            worksheet.PrinterSettings.FitToPage = true;
            worksheet.PrinterSettings.FitToWidth = 1; // 1 page wide

            return worksheet;
        }

        /// <summary>
        /// Exports an Excel worksheet with discounted payments.
        /// </summary>
        /// <param name="payments">List of discounted payments to include in the Excel sheet.</param>
        /// <param name="worksheet">Excel worksheet to export to.</param>
        /// <returns>An ExcelWorksheet with discounted payments.</returns>
        private static ExcelWorksheet ExportBillPayedWithDiscountSheet(List<CtrlScheduledPayment> payments, ExcelWorksheet worksheet, string divisa, DateTime reportDate, Wallet wallet, double estimadoPago = 0)
        {
            worksheet.Cells.Style.Font.Name = "Arial Narrow";

            // Title rows span A to G; column H is kept for the logo area merged over H1:H2.
            var cell = worksheet.Cells["A1:G1"];
            cell.Merge = true;
            cell.Style.Font.Bold = true;
            cell.Style.Font.Italic = true;
            cell.Style.Font.Size = 16;
            cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#DEFF9B"));
            // The first title row holds only the wallet's company name.
            cell.Value = wallet.Empresa;

            var cell2 = worksheet.Cells["A2:G2"];
            cell2.Merge = true;
            cell2.Style.Font.Bold = true;
            cell2.Style.Font.Size = 14;
            cell2.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            cell2.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            cell2.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell2.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#DEFF9B"));
            cell2.Value = "Relación de facturas por pagar al " + reportDate.ToShortDateString() + " " + divisa;

            // Build the path to the image file
            string assemblyPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // The logo file is resolved from the wallet's MainPhoto path, relative to the
            // application's base directory.
            string imagePath = Path.Combine(assemblyPath, wallet.MainPhoto);

            // Load the image
            FileInfo logotipo = new FileInfo(imagePath);

            // Insert the image into the worksheet
            ExcelPicture picture = worksheet.Drawings.AddPicture("logotipo", logotipo);
            picture.SetPosition(1, 400); // Position in pixels from the top and left
            picture.SetSize(200, 40); // Resize the image if necessary

            // H1:H2 is merged and filled with the same colour as the titles, so the logo sits on a
            // matching background.
            var cell3 = worksheet.Cells["H1:H2"];
            cell3.Merge = true;
            cell3.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            cell3.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            cell3.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell3.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#DEFF9B"));

            // Header row 3 spans all eight columns, A to H.
            var row = worksheet.Cells[3, 1, 3, 8];
            row.Style.Font.Bold = true;
            row.Style.Font.Size = 12;
            row.Style.Border.BorderAround(ExcelBorderStyle.Thin);
            row.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            row.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            row.Style.Fill.PatternType = ExcelFillStyle.Solid;
            row.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FFFFCC"));

            // Ajustar anchos de columna
            worksheet.Column(1).Width = 4;
            worksheet.Column(1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Column(1).Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            worksheet.Cells[3, 1].Value = "N°";

            worksheet.Column(2).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Column(2).Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            worksheet.Cells[3, 2].Value = "FECHA";

            worksheet.Column(3).Width = 12;
            worksheet.Column(3).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Column(3).Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            worksheet.Cells[3, 3].Value = "FACTURA";
            worksheet.Column(4).Width = 58;
            worksheet.Cells[3, 4].Value = "PROVEEDOR";
            worksheet.Column(5).AutoFit();
            // Column E is headed with the currency code and column F with Total plus that code.
            worksheet.Cells[3, 5].Value = divisa ?? "";
            worksheet.Column(6).AutoFit();
            worksheet.Cells[3, 6].Value = "Total " + divisa;
            worksheet.Column(7).Width = 15;
            worksheet.Cells[3, 7].Style.WrapText = true;
            worksheet.Cells[3, 7].Value = "INSTITUCION BANCARIA";
            worksheet.Column(8).Width = 29;
            worksheet.Cells[3, 8].Value = "No. de Cta.";

            // Payment rows start at row 4, directly under the headers; the SUM formulas further
            // down also start there.
            int row2 = 4;

            List<CtrlScheduledPayment> lastPayments = new List<CtrlScheduledPayment>();
            // Payments whose bank name, once trimmed, equals the bank literal, or that are flagged
            // IsForeign, are moved into lastPayments and printed after all the others. MXN checks
            // BankName and USD checks BankNameUSD.
            if (divisa.Equals("MXN"))
            {
                lastPayments = payments.Where(p => (p.BankName != null && p.BankName.TrimEnd().TrimStart() == "BANCOMER") || p.IsForeign == true).ToList();
                // Within that tail group, payments with IsForeign false come first (false sorts
                // before true), then by provider and folio.
                lastPayments = lastPayments.OrderBy(p => p.IsForeign).ThenBy(p => p.ProviderName).ThenBy(p => p.Folio).ToList();

                // The remaining payments are those whose CtrlScheduledPayment_ID is not in the
                // tail group, so a payment in the tail group is not printed twice.
                payments = payments.Where(p => lastPayments.Where(lp => lp.CtrlScheduledPayment_ID == p.CtrlScheduledPayment_ID).Count() == 0).ToList();
                payments = payments.OrderBy(p => p.ProviderName).ThenBy(p => p.Folio).ToList();
            }
            else
            {
                lastPayments = payments.Where(p =>
                (p.BankNameUSD != null && p.BankNameUSD.TrimEnd().TrimStart() == "BANCOMER") || p.IsForeign == true).ToList();
                lastPayments = lastPayments.OrderBy(p => p.IsForeign).ThenBy(p => p.ProviderName).ThenBy(p => p.Folio).ToList();

                payments = payments.Where(p => lastPayments.Where(lp => lp.CtrlScheduledPayment_ID == p.CtrlScheduledPayment_ID).Count() == 0).ToList();
                payments = payments.OrderBy(p => p.ProviderName).ThenBy(p => p.Folio).ToList();
            }

            // count is shared by both calls, so the N° column keeps numbering from the first group
            // into the second.
            int count = 1;
            // row2 is passed by reference and comes back pointing at the first free row after each
            // group of payments.
            worksheet = PrintCellPayment(payments, worksheet, ref row2, divisa, ref count, wallet);
            worksheet = PrintCellPayment(lastPayments, worksheet, ref row2, divisa, ref count, wallet);

            // The total row follows the last payment or discount row directly.
            var row3 = worksheet.Cells[row2, 3, row2, 6];
            row3.Style.Font.Bold = true;
            row3.Style.Font.Size = 12;
            row3.Style.Border.BorderAround(ExcelBorderStyle.Thin);
            row3.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            row3.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            row3.Style.Fill.PatternType = ExcelFillStyle.Solid;
            row3.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FFFFCC"));
            worksheet.Cells[row2, 3].Value = "TOTAL";
            worksheet.Cells[row2, 4].Style.Numberformat.Format = "#,##0.00";
            worksheet.Cells[row2, 4].Value = string.Empty;
            worksheet.Column(5).Width = 12;
            worksheet.Cells[row2, 5].Style.Numberformat.Format = "#,##0.00";
            // Column E adds invoice amounts and the negative discount lines, while column F adds
            // the per-provider totals. For a provider with invoices of 1,000 and 500 and a
            // discount of 50, E contributes 1,000 + 500 − 50 = 1,450 and F contributes 1,450.
            worksheet.Cells[row2, 5].Formula = $"SUM(E4:E{(row2 - 1)})";

            worksheet.Column(6).Width = 12;
            worksheet.Cells[row2, 6].Style.Numberformat.Format = "#,##0.00";
            worksheet.Cells[row2, 6].Formula = $"SUM(F4:F{(row2 - 1)})";


            // Only a wallet named exactly "Cartera fruta" gets an extra row, two below the totals,
            // showing the estimadoPago argument.
            if (wallet.Name.Equals("Cartera fruta"))
            {
                row2 = row2 + 2;
                row3 = worksheet.Cells[row2, 4, row2, 6];
                row3.Style.Font.Bold = true;
                row3.Style.Font.Size = 12;
                row3.Style.Border.BorderAround(ExcelBorderStyle.Thin);
                row3.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                row3.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                row3.Style.Fill.PatternType = ExcelFillStyle.Solid;
                row3.Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FFFFCC"));
                worksheet.Cells[row2, 4].Value = "Pagos estimados";
                worksheet.Cells[row2, 6].Style.Numberformat.Format = "#,##0.00";
                worksheet.Cells[row2, 6].Value = estimadoPago;
            }

            // Four rows further down, the Elaboró and Revisó labels with a thin top border on E:F
            // and on H form the signature lines.
            row2 = row2 + 4;

            worksheet.Cells[row2, 5].Value = "Elaboró";
            worksheet.Cells[row2, 8].Value = "Revisó";
            worksheet.Cells[$"E{row2}:F{row2}"].Style.Border.Top.Style = ExcelBorderStyle.Thin;
            worksheet.Cells[$"H{row2}:H{row2}"].Style.Border.Top.Style = ExcelBorderStyle.Thin;

            // Page setup for printing
            worksheet.PrinterSettings.PrintArea = worksheet.Cells[$"A1:H{row2}"];
            // The print area runs from A1 through column H of the signature row, in portrait, one
            // page wide.
            worksheet.PrinterSettings.Orientation = eOrientation.Portrait;
            worksheet.PrinterSettings.FitToPage = true;
            worksheet.PrinterSettings.FitToWidth = 1; // 1 page wide

            return worksheet;
        }

        /// <summary>
        /// Exports an Excel worksheet with the current cash flow information.
        /// </summary>
        /// <param name="worksheet">Excel worksheet to export to.</param>
        /// <returns>An ExcelWorksheet with the current cash flow information.</returns>
        private static ExcelWorksheet ExportCompanyLiquiditySheet(ExcelWorksheet worksheet, int startColumn = 1)
        {
            // Set font for the entire worksheet
            worksheet.Cells.Style.Font.Name = "Arial";
            worksheet.Cells.Style.Font.Size = 10;

            // cellInit and endColumn pin the layout to columns A to E (1 to 5).
            int rowInit = 1;
            int cellInit = 1;

            // Calculate the final column based on cellInit
            int endColumn = cellInit + 4;
            int firstRow = 4;

            // Merge and center cells for the title
            worksheet.Cells[1, cellInit, 1, endColumn].Merge = true;
            // Names, labels and amounts on this sheet are literals. Most amounts are stored as
            // text strings, so those cells hold text rather than numbers, and no formula links
            // them.
            worksheet.Cells[1, cellInit].Value = "EMPRESA MODELO";
            worksheet.Cells[1, cellInit].Style.Font.Size = 14;
            worksheet.Cells[1, cellInit].Style.Font.Bold = true;
            worksheet.Cells[1, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

            // Merge and center cells for the subtitle
            worksheet.Cells[2, cellInit, 2, endColumn].Merge = true;
            worksheet.Cells[2, cellInit].Value = "LIQUIDEZ REAL";
            worksheet.Cells[2, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Cells[2, cellInit].Style.Font.Bold = true;

            // Merge and center cells for the date
            worksheet.Cells[3, cellInit, 3, endColumn].Merge = true;
            worksheet.Cells[3, cellInit].Value = "jueves, 4 de enero de 2024";
            worksheet.Cells[3, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

            // firstRow marks the top of the bordered area applied at the end.
            rowInit = firstRow;

            // Merge and center cells for "BANCOS"
            worksheet.Cells[rowInit, cellInit, rowInit, endColumn].Merge = true;
            worksheet.Cells[rowInit, cellInit].Value = "BANCOS";
            worksheet.Cells[rowInit, cellInit].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit].Style.Font.Color.SetColor(Color.Blue);
            worksheet.Cells[rowInit, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            rowInit++;

            // countMergeRow of 1 makes the Pesos label span two rows, covering Saldo and Fondo
            // inversion.
            int countMergeRow = 1;
            // Add and merge cells for "Pesos" section
            worksheet.Cells[rowInit, 1, rowInit + countMergeRow, 1].Merge = true;
            worksheet.Cells[rowInit, 1, rowInit + countMergeRow, 1].Value = "Pesos";
            worksheet.Cells[rowInit, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Cells[rowInit, 1].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            worksheet.Cells[rowInit, 2].Value = "Saldo";
            worksheet.Cells[rowInit, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, 3].Value = "844,952.99";
            worksheet.Cells[rowInit, 4].Value = "";
            worksheet.Cells[rowInit, 5].Value = "";
            // rowInit is set absolutely to 6, the row after firstRow + 1, so this line must change
            // together with firstRow.
            rowInit = 6;

            worksheet.Cells[rowInit, 2].Value = "Fondo inversion";
            worksheet.Cells[rowInit, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, 3].Value = "387,375.68";
            worksheet.Cells[rowInit, 4].Value = "";
            worksheet.Cells[rowInit, 5].Value = "";
            rowInit++;
            worksheet.Cells[rowInit, 2].Value = "Saldo y fondo";
            worksheet.Cells[rowInit, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, 3].Value = "";
            worksheet.Cells[rowInit, 4].Value = "";
            worksheet.Cells[rowInit, 5].Value = " 1,232,688.67";
            worksheet.Cells[rowInit, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            rowInit++;
            worksheet.Cells[rowInit, 2].Value = "Dolares";
            worksheet.Cells[rowInit, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, 3].Value = " 2,534.21";
            worksheet.Cells[rowInit, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, 4].Value = "17.0297";
            worksheet.Cells[rowInit, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, 5].Value = " 43,156.84";
            worksheet.Cells[rowInit, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            rowInit++;
            worksheet.Cells[rowInit, 5].Value = "1,275,845.51";
            worksheet.Cells[rowInit, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            rowInit++;

            // Merge and center cells for "DEUDAS"
            worksheet.Cells[rowInit, cellInit, rowInit, endColumn].Merge = true;
            worksheet.Cells[rowInit, cellInit].Value = "DEUDAS";
            worksheet.Cells[rowInit, cellInit].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit].Style.Font.Color.SetColor(Color.Blue);
            worksheet.Cells[rowInit, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            rowInit++;

            // Add and merge cells for "Pesos" section under "DEUDAS"
            int rowMergeInit = 0;
            int rowMerge = 0;
            rowMerge = 3;
            rowMergeInit = 1;

            // rowMerge of 3 merges the Pesos label over four rows, one per peso debt line;
            // rowMergeInit of 1 later merges Dolares over two rows.
            worksheet.Cells[rowInit, cellInit, rowInit + rowMerge, cellInit].Merge = true;
            worksheet.Cells[rowInit, cellInit, rowInit + rowMerge, cellInit].Value = "Pesos";
            worksheet.Cells[rowInit, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Cells[rowInit, cellInit].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            worksheet.Cells[rowInit, cellInit + 1].Value = "Fruta";
            worksheet.Cells[rowInit, cellInit + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 2].Value = "1,204,773.88";
            worksheet.Cells[rowInit, cellInit + 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 3].Value = "";
            worksheet.Cells[rowInit, cellInit + 4].Value = "1,204,773.88";
            worksheet.Cells[rowInit, cellInit + 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            rowInit++;
            worksheet.Cells[rowInit, cellInit + 1].Value = "Proveedores";
            worksheet.Cells[rowInit, cellInit + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 2].Value = " 1,204,773.88";
            worksheet.Cells[rowInit, cellInit + 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 3].Value = "";
            worksheet.Cells[rowInit, cellInit + 4].Value = " 1,204,773.88";
            worksheet.Cells[rowInit, cellInit + 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            rowInit++;
            worksheet.Cells[rowInit, cellInit + 1].Value = "Proyectos";
            worksheet.Cells[rowInit, cellInit + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 2].Value = "14,316,436.20";
            worksheet.Cells[rowInit, cellInit + 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 3].Value = "";
            worksheet.Cells[rowInit, cellInit + 4].Value = "14,316,436.20";
            worksheet.Cells[rowInit, cellInit + 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            rowInit++;
            worksheet.Cells[rowInit, cellInit + 1].Value = "Cortes y fletes";
            worksheet.Cells[rowInit, cellInit + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 2].Value = "2,435,354.99";
            worksheet.Cells[rowInit, cellInit + 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 3].Value = "";
            worksheet.Cells[rowInit, cellInit + 4].Value = "2,435,354.99";
            worksheet.Cells[rowInit, cellInit + 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            // Skips a row, leaving a blank line between the peso and the dollar debt lines.
            rowInit += 2;

            // Add and merge cells for "Dolares"
            worksheet.Cells[rowInit, cellInit, rowInit + rowMergeInit, 1].Merge = true;
            worksheet.Cells[rowInit, cellInit, rowInit + rowMergeInit, 1].Value = "Dolares";
            worksheet.Cells[rowInit, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Cells[rowInit, cellInit].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

            worksheet.Cells[rowInit, cellInit + 1].Value = "Proveedores";
            worksheet.Cells[rowInit, cellInit + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 2].Value = "111,212.81";
            worksheet.Cells[rowInit, cellInit + 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 3].Value = "17.0297";
            worksheet.Cells[rowInit, cellInit + 4].Value = "1,893,920.79";
            worksheet.Cells[rowInit, cellInit + 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            rowInit++;
            worksheet.Cells[rowInit, cellInit + 1].Value = "Proyectos";
            worksheet.Cells[rowInit, cellInit + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 2].Value = "258,222.89";
            worksheet.Cells[rowInit, cellInit + 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 3].Value = "17.0297";
            worksheet.Cells[rowInit, cellInit + 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 4].Value = "4,397,458.35";
            worksheet.Cells[rowInit, cellInit + 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            rowInit++;

            // The overall debt figure goes into column E (endColumn) on the row after the dollar
            // lines.
            worksheet.Cells[rowInit, endColumn].Value = "68,207,320.32";
            worksheet.Cells[rowInit, endColumn].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            rowInit += 2;

            // LIQUIDEZ INMEDIATA spans C:D and, together with its amount in E, is filled yellow
            // across C to E.
            worksheet.Cells[rowInit, cellInit + 2, rowInit, cellInit + 3].Merge = true;
            worksheet.Cells[rowInit, cellInit + 2].Value = "LIQUIDEZ INMEDIATA";
            worksheet.Cells[rowInit, cellInit + 4].Value = "-66,931,474.81";
            worksheet.Cells[rowInit, cellInit + 2, rowInit, endColumn].Style.Fill.PatternType = ExcelFillStyle.Solid;
            worksheet.Cells[rowInit, cellInit + 2, rowInit, endColumn].Style.Fill.BackgroundColor.SetColor(Color.Yellow);
            rowInit++;
            rowInit++;

            // "CARTERA INTERNACIONAL"
            worksheet.Cells[rowInit, cellInit, rowInit, endColumn].Merge = true;
            worksheet.Cells[rowInit, cellInit].Value = "CARTERA INTERNACIONAL";
            worksheet.Cells[rowInit, cellInit].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit].Style.Font.Color.SetColor(Color.Blue);
            worksheet.Cells[rowInit, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            rowInit++;

            // Each entry's key becomes a label merged over A:B, and its value is written in column
            // E through C2, the current culture's currency format with two decimals; columns C and
            // D get the same text for every entry.
            Dictionary<string, double> keyValuesItemsInt = new Dictionary<string, double>
        {
            { "CLIENTE EXTRANJERO UNO", 39573745.43 },
            { "CLIENTE EXTRANJERO UNO MATERIAL", 9351.47 }
        };

            // Loop through each key-value pair
            foreach (KeyValuePair<string, double> keyValuesItem in keyValuesItemsInt)
            {
                // Incrementing before writing leaves one blank row between the section heading and
                // the first entry.
                rowInit++;
                worksheet.Cells[rowInit, 1, rowInit, 2].Merge = true;
                worksheet.Cells[rowInit, 1].Value = keyValuesItem.Key;
                worksheet.Cells[rowInit, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                worksheet.Cells[rowInit, 3].Value = "2,323,807.55";
                worksheet.Cells[rowInit, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                worksheet.Cells[rowInit, 4].Value = "17.0297";
                worksheet.Cells[rowInit, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                worksheet.Cells[rowInit, 5].Value = keyValuesItem.Value.ToString("C2");
                worksheet.Cells[rowInit, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            }


            // The section total follows the last entry directly, in bold in column E.
            rowInit++;
            worksheet.Cells[rowInit, 5].Value = "39,732,998.16";
            worksheet.Cells[rowInit, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, 5].Style.Font.Bold = true;
            rowInit++;

            // "CARTERA NACIONAL"
            worksheet.Cells[rowInit, cellInit, rowInit, endColumn].Merge = true;
            worksheet.Cells[rowInit, cellInit].Value = "CARTERA NACIONAL";
            worksheet.Cells[rowInit, cellInit].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit].Style.Font.Color.SetColor(Color.Blue);
            worksheet.Cells[rowInit, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            rowInit++;

            Dictionary<string, double> keyValuesItems = new Dictionary<string, double>
        {
            { "CLIENTE NACIONAL UNO", 12280 },
            { "CLIENTE NACIONAL DOS MATERIAL", 4869420.87 }
        };

            // Same layout as the international block, except that column C holds the raw numeric
            // value and column D is blank.
            foreach (KeyValuePair<string, double> keyValuesItem in keyValuesItems)
            {
                rowInit++;
                worksheet.Cells[rowInit, cellInit, rowInit, cellInit + 1].Merge = true;
                worksheet.Cells[rowInit, cellInit].Value = keyValuesItem.Key;
                worksheet.Cells[rowInit, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                worksheet.Cells[rowInit, 3].Value = keyValuesItem.Value;
                worksheet.Cells[rowInit, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                worksheet.Cells[rowInit, 4].Value = "";
                worksheet.Cells[rowInit, 5].Value = keyValuesItem.Value.ToString("C2");
                worksheet.Cells[rowInit, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            }

            rowInit++;
            worksheet.Cells[rowInit, 5].Value = "5,799,233.27";
            worksheet.Cells[rowInit, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, 5].Style.Font.Bold = true;
            rowInit++;

            // "OBLIGACIONES A LIQUIDAR"
            worksheet.Cells[rowInit, cellInit, rowInit, cellInit + 2].Merge = true;
            // This heading merges only A to C, unlike the full-width section headings above.
            worksheet.Cells[rowInit, cellInit].Value = "OBLIGACIONES A LIQUIDAR";
            worksheet.Cells[rowInit, cellInit].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit].Style.Font.Color.SetColor(Color.Blue);
            worksheet.Cells[rowInit, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            rowInit++;
            rowInit++;

            // The two increments above leave a blank row before the column headings Concepto, MXN,
            // USD and LIQUIDEZ REAL.
            worksheet.Cells[rowInit, cellInit].Value = "Concepto";
            worksheet.Cells[rowInit, cellInit].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Cells[rowInit, cellInit + 1].Value = "MXN";
            worksheet.Cells[rowInit, cellInit + 1].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Cells[rowInit, cellInit + 2].Value = "USD";
            worksheet.Cells[rowInit, cellInit + 2].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit + 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Cells[rowInit, cellInit + 3].Value = "LIQUIDEZ REAL";
            worksheet.Cells[rowInit, cellInit + 3].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit + 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

            //DebtBody
            int totalInitLiquidezReal = rowInit;
            // totalInitLiquidezReal keeps the heading row, so the right-hand summary in columns D
            // and E can later be written beside the concept rows, starting one row below the
            // heading.
            rowInit++;
            worksheet.Cells[rowInit, cellInit].Value = "FRUTA";
            worksheet.Cells[rowInit, cellInit + 1].Value = "15,000,000.00";

            rowInit++;
            worksheet.Cells[rowInit, cellInit].Value = "PROVEEDORES";
            worksheet.Cells[rowInit, cellInit + 1].Value = "1,137,745.05";
            worksheet.Cells[rowInit, cellInit + 2].Value = "82,708.00";

            rowInit++;
            worksheet.Cells[rowInit, cellInit].Value = "PROYECTOS";
            worksheet.Cells[rowInit, cellInit + 1].Value = "43,763.00";

            rowInit++;
            worksheet.Cells[rowInit, cellInit].Value = "CORTES Y FLETES";
            worksheet.Cells[rowInit, cellInit + 1].Value = "2,435,354.99";

            rowInit++;
            worksheet.Cells[rowInit, cellInit].Value = "NOMINAS";
            worksheet.Cells[rowInit, cellInit + 1].Value = "700,000.00";

            rowInit++;
            worksheet.Cells[rowInit, cellInit].Value = "IMPUESTOS";
            worksheet.Cells[rowInit, cellInit + 1].Value = "";

            // Four increments after IMPUESTOS put TOTAL on the tenth row below the heading,
            // leaving three blank rows.
            rowInit++;
            rowInit++;
            rowInit++;
            rowInit++;
            worksheet.Cells[rowInit, cellInit].Value = "TOTAL";
            worksheet.Cells[rowInit, cellInit].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 1].Value = "19,316,863.04";
            worksheet.Cells[rowInit, cellInit + 1].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            worksheet.Cells[rowInit, cellInit + 2].Value = "82,708.00";
            worksheet.Cells[rowInit, cellInit + 2].Style.Font.Bold = true;
            worksheet.Cells[rowInit, cellInit + 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

            // The summary fills the five rows under the heading in columns D and E, alongside
            // FRUTA through NOMINAS.
            totalInitLiquidezReal++;
            worksheet.Cells[totalInitLiquidezReal, cellInit + 3].Value = "BANCOS";
            worksheet.Cells[totalInitLiquidezReal, cellInit + 4].Value = "1,275,845.51";
            totalInitLiquidezReal++;
            worksheet.Cells[totalInitLiquidezReal, cellInit + 3].Value = "DEUDAS";
            worksheet.Cells[totalInitLiquidezReal, cellInit + 4].Value = "68,207,320.32";
            totalInitLiquidezReal++;
            worksheet.Cells[totalInitLiquidezReal, cellInit + 3].Value = "CARTER INTERNAL";
            worksheet.Cells[totalInitLiquidezReal, cellInit + 4].Value = "39,732,998.16";
            totalInitLiquidezReal++;
            worksheet.Cells[totalInitLiquidezReal, cellInit + 3].Value = "CARTERA NACIONAL";
            worksheet.Cells[totalInitLiquidezReal, cellInit + 4].Value = "5,799,233.27";
            totalInitLiquidezReal++;
            worksheet.Cells[totalInitLiquidezReal, cellInit + 3].Value = "LIQUIDEZ REAL";
            worksheet.Cells[totalInitLiquidezReal, cellInit + 4].Value = "21,399,243.38";
            totalInitLiquidezReal++;

            // Every cell from row 4 to the TOTAL row across A to E gets thin borders on all sides.
            worksheet.Cells[firstRow, 1, rowInit, endColumn].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            worksheet.Cells[firstRow, 1, rowInit, endColumn].Style.Border.Top.Style = ExcelBorderStyle.Thin;
            worksheet.Cells[firstRow, 1, rowInit, endColumn].Style.Border.Left.Style = ExcelBorderStyle.Thin;
            worksheet.Cells[firstRow, 1, rowInit, endColumn].Style.Border.Right.Style = ExcelBorderStyle.Thin;

            // Column B is set to 30 after the auto-fit, so its width stays the same whatever its
            // content.
            worksheet.Columns.AutoFit();
            worksheet.Column(2).Width = 30;

            return worksheet;
        }

        /// <summary>
        /// Exports an Excel worksheet with payment information.
        /// </summary>
        /// <param name="payments">List of payments to export.</param>
        /// <param name="worksheet">Excel worksheet to export to.</param>
        /// <param name="row">Current row in the worksheet (updated).</param>
        /// <param name="divisa">Currency to use for payments.</param>
        /// <param name="count">Current count number (updated).</param>
        /// <returns>An ExcelWorksheet with payment information.</returns>
        private static ExcelWorksheet PrintCellPayment(List<CtrlScheduledPayment> payments, ExcelWorksheet worksheet, ref int row, string divisa, ref int count, Wallet wallet)
        {
            // currentRow keeps the first row of the provider group, so the box around the group
            // can be drawn after its closing row.
            int currentRow = row;
            // Red marks the DESCUENTO label and the provider name on discount rows.
            Color colFromHex = System.Drawing.Color.Red;

            // GroupBy collects each provider's payments together, so a group's rows are contiguous
            // in the sheet whatever the input order, and groups appear in order of each provider's
            // first occurrence. An empty list writes nothing and leaves row unchanged.
            foreach (var group in payments.GroupBy(p => p.ProviderName))
            {
                currentRow = row;
                foreach (var payment in group)
                {
                    // Late payments (OffTime) get an orange fill across the row up to the sheet's
                    // current last used column, which is H once the header row exists.
                    if (payment.OffTime)
                    {
                        using (var range = worksheet.Cells[row, 1, row, worksheet.Dimension.End.Column])
                        {
                            range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Orange);
                        }
                    }

                    // count numbers each invoice row, continuing across groups and across both
                    // calls.
                    worksheet.Cells[row, 1].Value = count;
                    worksheet.Cells[row, 2].Value = payment.DateFactura.ToShortDateString();
                    worksheet.Cells[row, 3].Value = payment.Folio;
                    worksheet.Cells[row, 4].Style.WrapText = true;
                    worksheet.Cells[row, 4].Value = payment.ProviderName;
                    worksheet.Cells[row, 5].Style.Numberformat.Format = "#,##0.00";
                    // Column E takes the amount in the sheet's currency; F to H are blanked here
                    // and only filled on the group's closing row.
                    worksheet.Cells[row, 5].Value = divisa.Equals("MXN") ? payment.TotalMXN : payment.TotalUSD;
                    worksheet.Cells[row, 6].Style.Numberformat.Format = "#,##0.00";
                    worksheet.Cells[row, 6].Value = string.Empty;
                    worksheet.Cells[row, 7].Value = string.Empty;
                    worksheet.Cells[row, 8].Value = string.Empty;
                    worksheet.Cells[row, 8].Style.WrapText = true;

                    // Right borders on A to G give the vertical lines; the group's outer box is
                    // drawn at the end.
                    for (int i = 1; i <= 7; i++)
                    {
                        worksheet.Cells[row, i].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                    }
                    row++;
                    count++;
                }

                // For a group with invoices of 1,000 and 500 and discounts of 50 and 0,
                // totalDiscount is 50, amountStampDoc is 1,500 and total is 1,450.
                var totalDiscount = group.ToList().Sum(x => x.Discount);
                var amountStampDoc = divisa.Equals("MXN") ? group.ToList().Sum(x => x.TotalMXN) : group.ToList().Sum(x => x.TotalUSD);
                var total = amountStampDoc - totalDiscount;

                // Bank data comes from the first payment of the group; the other payments' bank
                // fields are not consulted.
                var paymentInfo = group.FirstOrDefault();

                // MXN uses BankName and Clabe; any other currency uses BankNameUSD and ClabeUSD.
                string bankInformation = string.Empty;
                string clabe = string.Empty;
                if (divisa.Equals("MXN"))
                {
                    bankInformation = paymentInfo != null ? paymentInfo.BankName : string.Empty;
                    clabe = paymentInfo != null ? paymentInfo.Clabe : string.Empty;
                }
                else
                {
                    bankInformation = paymentInfo != null ? paymentInfo.BankNameUSD : string.Empty;
                    clabe = paymentInfo != null ? paymentInfo.ClabeUSD : string.Empty;
                }

                // A positive discount adds an extra DESCUENTO row with the negative discount in E
                // (−50 in the example), the net total in F (1,450) and the bank data in G and H.
                if (totalDiscount > 0)
                {
                    worksheet.Cells[row, 1].Value = string.Empty;
                    worksheet.Cells[row, 2].Value = string.Empty;
                    worksheet.Cells[row, 3].Value = "DESCUENTO";
                    worksheet.Cells[row, 4].Value = paymentInfo.ProviderName;
                    ChangeCellTextColor(worksheet, row, 3, colFromHex);
                    ChangeCellTextColor(worksheet, row, 4, colFromHex);
                    worksheet.Cells[row, 5].Style.Numberformat.Format = "#,##0.00";
                    worksheet.Cells[row, 5].Value = -totalDiscount;
                    ChangeCellTextColor(worksheet, row, 4, colFromHex);
                    worksheet.Cells[row, 6].Style.Numberformat.Format = "#,##0.00";
                    worksheet.Cells[row, 6].Value = total;
                    worksheet.Cells[row, 7].Value = bankInformation;
                    worksheet.Cells[row, 8].Value = clabe;
                    worksheet.Cells[row, 8].Style.WrapText = true;

                    for (int i = 1; i <= 7; i++)
                    {
                        worksheet.Cells[row, i].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                    }

                    // Only the discount branch uses up an extra row.
                    row++;
                }
                else
                {
                    // Without a positive discount no row is added: the gross total, bank and
                    // account go onto the group's last invoice row (row − 1).
                    worksheet.Cells[row - 1, 6].Style.Numberformat.Format = "#,##0.00";
                    worksheet.Cells[row - 1, 6].Value = amountStampDoc;
                    worksheet.Cells[row - 1, 7].Value = bankInformation;
                    worksheet.Cells[row - 1, 8].Value = clabe;
                }

                // Frames the group from its first row to its last invoice or discount row across A
                // to H.
                BorderSelectedRange(worksheet, currentRow, 1, row - 1, 8);
            }

            return worksheet;
        }

        /// <summary>
        /// Draws only the outer box: top border on the first row, bottom on the last row, left on
        /// the first column and right on the last column, leaving the borders between inner cells
        /// untouched.
        /// </summary>
        public static void BorderSelectedRange(ExcelWorksheet worksheet, int startRow, int startColumn, int endRow, int endColumn, ExcelBorderStyle borderStyle = ExcelBorderStyle.Thin)
        {
            worksheet.Cells[startRow, startColumn, startRow, endColumn].Style.Border.Top.Style = borderStyle; // Top
            worksheet.Cells[endRow, startColumn, endRow, endColumn].Style.Border.Bottom.Style = borderStyle; // Bottom
            worksheet.Cells[startRow, startColumn, endRow, startColumn].Style.Border.Left.Style = borderStyle; // Left
            worksheet.Cells[startRow, endColumn, endRow, endColumn].Style.Border.Right.Style = borderStyle; // Right
        }

        /// <summary>
        /// Unlike the worksheet overload, this sets all four borders on every cell of the range, so
        /// inner cells get lines too.
        /// </summary>
        public static void BorderSelectedRange(ExcelRange range, ExcelBorderStyle borderStyle = ExcelBorderStyle.Thin)
        {
            // Apply border to the row
            range.Style.Border.Top.Style = borderStyle; // Top
            range.Style.Border.Bottom.Style = borderStyle; // Bottom
            range.Style.Border.Left.Style = borderStyle; // Left
            range.Style.Border.Right.Style = borderStyle; // Right
        }
        /// <summary>
        /// Sets the font colour of a single cell; used for the red discount labels.
        /// </summary>
        public static void ChangeCellTextColor(ExcelWorksheet worksheet, int row, int column, System.Drawing.Color color)
        {
            var cell = worksheet.Cells[row, column];
            cell.Style.Font.Color.SetColor(color);
        }
    }
}
