/*
 * Builds the budget-versus-spent tables behind a three-level drill-down. LoadLevel1 groups by the
 * first entry of RankedItems, expanding a row calls SeedData to fill the next level, and a level-3
 * row calls SeedDetailsData for its movements. Each level comes from GetBudgetAdvance, is filtered
 * to the months in Periods and is summed per year from YearInit to YearEnd, with IdUnidadNegocio
 * read on every query. Reloading level 1 clears the deeper tables, so no old detail stays beside a
 * new grouping. The ProgressBar overloads run the loads on a worker thread, and the tables can be
 * exported to Excel.
 */
using Logic.Managers.Contraloria;
using OfficeOpenXml;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.ViewModel.Contraloria
{
    /// <summary>
    /// Avance presupuestal: presupuesto contra ejercido agrupado por el orden de RankedItems (nivel 1, 2 y 3),
    /// con una columna por año para cada importe, un renglón TOTAL y los movimientos de un renglón del nivel 3.
    /// </summary>
    public class BudgetAdvanceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared manager for business units and logs, whose Success and Message are checked after
        /// each call; table and movement loads create their own manager.
        /// </summary>
        CTRA_BudgetManager budgetManager = new CTRA_BudgetManager();
        /// <summary>
        /// Set by StartDrag and consumed by DropItem; null when no drag is in progress.
        /// </summary>
        string draggedItem;
        /// <summary>
        /// Set by GetSelectedMoths so the next PageLoad keeps all twelve months instead of
        /// resetting to January through SelectedMonth.
        /// </summary>
        bool allYear;

        /// <summary>
        /// Id and style columns that the grids need but AddSheet leaves out of the exported sheets.
        /// </summary>
        static readonly string[] HiddenColumns = { "IdBudgetAccount", "id_departamento", "TieneNota", "StylesEnabled" };

        public int _IdUsuario { get; set; }
        /// <summary>
        /// Index 0 groups level 1, index 1 level 2 and index 2 level 3; BuildTable reads the parent
        /// ids in this same order.
        /// </summary>
        public ObservableCollection<string> RankedItems { get; } = new ObservableCollection<string> { "Cuentas maestras", "Cuentas de mayor", "Segmentos" };
        /// <summary>Meses que suman las consultas.</summary>
        public List<int> Periods { get; set; } = Enumerable.Range(1, DateTime.Today.Month).ToList();

        DataTable _unidadesNegocio;
        public DataTable UnidadesNegocio { get => _unidadesNegocio; set { _unidadesNegocio = value; OnPropertyChanged(nameof(UnidadesNegocio)); } }
        /// <summary>Unidad de negocio elegida; 0 son todas.</summary>
        public int IdUnidadNegocio { get; set; }

        /// <summary>
        /// Start and end both default to the current year, which gives one set of amount columns.
        /// </summary>
        int _yearInit = DateTime.Today.Year;
        public int YearInit { get => _yearInit; set { _yearInit = value; OnPropertyChanged(nameof(YearInit)); } }
        int _yearEnd = DateTime.Today.Year;
        public int YearEnd { get => _yearEnd; set { _yearEnd = value; OnPropertyChanged(nameof(YearEnd)); } }
        int _selectedMonth = DateTime.Today.Month;
        public int SelectedMonth { get => _selectedMonth; set { _selectedMonth = value; OnPropertyChanged(nameof(SelectedMonth)); } }

        /// <summary>
        /// They start as empty tables, so bindings and AddSheet have something to read before the
        /// first load.
        /// </summary>
        DataTable _lvl1 = new DataTable(), _lvl2 = new DataTable(), _lvl3 = new DataTable(), _movements = new DataTable();
        public DataTable PresupuestosTableLvl1 { get => _lvl1; set { _lvl1 = value; OnPropertyChanged(nameof(PresupuestosTableLvl1)); } }
        public DataTable PresupuestosTableLvl2 { get => _lvl2; set { _lvl2 = value; OnPropertyChanged(nameof(PresupuestosTableLvl2)); } }
        public DataTable PresupuestosTableLvl3 { get => _lvl3; set { _lvl3 = value; OnPropertyChanged(nameof(PresupuestosTableLvl3)); } }
        public DataTable MovementsDetails { get => _movements; set { _movements = value; OnPropertyChanged(nameof(MovementsDetails)); } }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public void SetUnidadesNegocio()
        {
            DataTable unidades = budgetManager.GetBusinessUnits();
            // A "Todas" row with id 0 is inserted at index 0, above the rows the manager returned.
            DataRow todas = unidades.NewRow();
            todas["IdUnidadNegocio"] = 0;
            todas["Nombre"] = "Todas";
            unidades.Rows.InsertAt(todas, 0);
            UnidadesNegocio = unidades;
        }

        /// <summary>Año completo: toma los doce meses para la siguiente carga.</summary>
        public bool GetSelectedMoths()
        {
            // The result is always true because the range holds twelve months.
            Periods = Enumerable.Range(1, 12).ToList();
            allYear = true;
            return Periods.Count > 0;
        }

        /// <summary>Carga el nivel 1: de enero al mes elegido, o el año completo tras GetSelectedMoths.</summary>
        public void PageLoad()
        {
            // Without the flag the months run from 1 to SelectedMonth, so SelectedMonth 4 gives
            // [1, 2, 3, 4].
            if (!allYear)
                Periods = Enumerable.Range(1, SelectedMonth).ToList();
            // The flag is one-shot: the PageLoad after this one goes back to SelectedMonth unless
            // GetSelectedMoths is called again.
            allYear = false;
            LoadLevel1();
        }

        /// <summary>
        /// Errors in the load are caught in Load and shown as a Growl, so none reach the caller of
        /// this async void method.
        /// </summary>
        public async void PageLoad(ProgressBar bar) => await Load(bar, PageLoad);

        /// <summary>Llena el nivel siguiente al del renglón expandido (level 1 o 2) con la agrupación levelint.</summary>
        public void SeedData((int levelint, List<int> periods, int yearInit, int yearEnd, int idAccount, int idBudgetAccountM, int idSegment) args, int level)
        {
            // The table is built for level + 1, so expanding a level-1 row builds a level-2 table
            // whose note lookup carries one parent id.
            DataTable table = BuildTable(args.levelint, level + 1, args.periods, args.yearInit, args.yearEnd, args.idAccount, args.idBudgetAccountM, args.idSegment);
            // Any level other than 1 writes level 3.
            if (level == 1)
                PresupuestosTableLvl2 = table;
            else
                PresupuestosTableLvl3 = table;
        }

        /// <summary>
        /// Same as the synchronous SeedData but run on a worker thread through Load.
        /// </summary>
        public async void SeedData((int, List<int>, int, int, int, int, int) args, int level, ProgressBar bar) => await Load(bar, () => SeedData(args, level));

        /// <summary>Movimientos ejercidos del renglón expandido en el nivel 3.</summary>
        public void SeedDetailsData((List<int> periods, int yearInit, int yearEnd, int idAccount, int idBudgetAccountM, int idSegment) args, int level)
        {
            var manager = new CTRA_BudgetManager();
            // A null result becomes an exception carrying the manager's message, which Load shows.
            DataTable movements = manager.GetMovements(args.yearInit, args.yearEnd, args.idAccount, args.idBudgetAccountM, args.idSegment, IdUnidadNegocio)
                ?? throw new InvalidOperationException(manager.Message);
            // Clone copies only the columns, and only rows whose Mes is in periods are imported,
            // so periods [1, 2, 3] drop a row with Mes 7.
            DataTable details = movements.Clone();
            foreach (DataRow row in movements.Rows)
                if (args.periods.Contains(Convert.ToInt32(row["Mes"])))
                    details.ImportRow(row);
            // Mes is dropped once filtering is done, because it was needed only for the month
            // check.
            details.Columns.Remove("Mes");
            MovementsDetails = details;
        }

        public async void SeedDetailsData((List<int>, int, int, int, int, int) args, int level, ProgressBar bar) => await Load(bar, () => SeedDetailsData(args, level));

        async Task Load(ProgressBar bar, Action load)
        {
            try
            {
                // Task.Run moves the query off the UI thread, and exceptions come back at the
                // await and are shown as a Growl error.
                await Task.Run(load);
            }
            catch (Exception ex)
            {
                HandyControl.Controls.Growl.Error(ex.Message);
            }
            // The bar is hidden after success and failure alike, since the catch does not rethrow.
            bar.IsIndeterminate = false;
            bar.Visibility = Visibility.Collapsed;
        }

        public void StartDrag(string item)
        {
            draggedItem = item;
        }

        /// <summary>Pone el elemento arrastrado en el lugar de target y recarga el nivel 1 con el nuevo orden.</summary>
        public void DropItem(string target)
        {
            // Nothing happens without a started drag, or when an item is dropped on itself.
            if (draggedItem == null || draggedItem == target) return;
            // Move shifts the items in between, so dragging Segmentos onto Cuentas maestras gives
            // Segmentos, Cuentas maestras, Cuentas de mayor.
            RankedItems.Move(RankedItems.IndexOf(draggedItem), RankedItems.IndexOf(target));
            draggedItem = null;
            // Level 1 is rebuilt because its grouping may have changed, and that also clears
            // levels 2 and 3 and the movements.
            LoadLevel1();
        }

        public List<string> GetOrderItemsRanked() => RankedItems.ToList();

        /// <summary>Columna con el id del renglón para una agrupación.</summary>
        public string GetNameIdByRanked(string name) => name == "Segmentos" ? "id_departamento" : "IdBudgetAccount";

        /// <summary>
        /// Exporta el nivel 1 a Excel en Documentos; con detalle agrega los niveles y movimientos abiertos.
        /// Devuelve el mensaje para el usuario.
        /// </summary>
        public string ExportToExcel(bool detalle)
        {
            try
            {
                // The package exists only for this call, and AddSheet skips tables that have no
                // columns.
                using var package = new ExcelPackage();
                AddSheet(package, "Avance", PresupuestosTableLvl1);
                if (detalle)
                {
                    AddSheet(package, "Nivel 2", PresupuestosTableLvl2);
                    AddSheet(package, "Nivel 3", PresupuestosTableLvl3);
                    AddSheet(package, "Movimientos", MovementsDetails);
                }
                // The timestamp in the name keeps each export from reusing an earlier one's name,
                // down to the second.
                return Save(package, $"AvancePresupuestal_{DateTime.Now:yyyyMMddHHmmss}.xlsx");
            }
            catch (Exception ex)
            {
                return $"No se pudo exportar: {ex.Message}";
            }
        }

        /// <summary>Exporta la bitácora entre dos fechas yyyy-MM-dd (ambas incluidas).</summary>
        public string ExportLogs(string fechaInicio, string fechaFin)
        {
            try
            {
                // Both dates must match yyyy-MM-dd exactly or ParseExact throws, and the catch
                // turns that into a message.
                DateTime desde = DateTime.ParseExact(fechaInicio, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                // One day is added to the end so all of the last day falls in range; an end on day
                // 10 queries up to the start of day 11.
                DateTime hasta = DateTime.ParseExact(fechaFin, "yyyy-MM-dd", CultureInfo.InvariantCulture).AddDays(1);
                DataTable logs = budgetManager.GetLogs(desde, hasta);
                if (!budgetManager.Success) return budgetManager.Message;
                if (logs.Rows.Count == 0) return "No hay registros en la bitácora para esas fechas.";
                using var package = new ExcelPackage();
                // The first column of the log sheet gets a date-time format; a table with rows
                // always has columns, so AddSheet returns a sheet here.
                AddSheet(package, "Bitácora", logs).Column(1).Style.Numberformat.Format = "yyyy-mm-dd hh:mm";
                return Save(package, $"BitacoraPresupuestos_{fechaInicio}_{fechaFin}.xlsx");
            }
            catch (Exception ex)
            {
                return $"No se pudo exportar: {ex.Message}";
            }
        }

        void LoadLevel1()
        {
            // Level 1 has no parent, so every parent id is 0, and its grouping code comes from the
            // first ranked item.
            PresupuestosTableLvl1 = BuildTable(Grouping(RankedItems[0]), 1, Periods, YearInit, YearEnd, 0, 0, 0);
            PresupuestosTableLvl2 = new DataTable();
            PresupuestosTableLvl3 = new DataTable();
            MovementsDetails = new DataTable();
        }

        /// <summary>
        /// Maps a ranked item to the grouping code for GetBudgetAdvance: Cuentas de mayor gives 2,
        /// Segmentos 4, and anything else 1.
        /// </summary>
        static int Grouping(string rankedItem) => rankedItem switch { "Cuentas de mayor" => 2, "Segmentos" => 4, _ => 1 };

        /// <summary>
        /// Tabla de un nivel: Codigo, BudgetAccount o Segmento, los ids y controles ocultos y, por año,
        /// Presupuesto, Ejercido, Diferencia y Cumplimiento (fracción). Cierra con TOTAL, o "Sin registros" si no hay datos.
        /// </summary>
        DataTable BuildTable(int grouping, int tableLevel, List<int> periods, int yearInit, int yearEnd, int idAccount, int idBudgetAccountM, int idSegment)
        {
            var manager = new CTRA_BudgetManager();
            DataTable data = manager.GetBudgetAdvance(grouping, yearInit, yearEnd, idAccount, idBudgetAccountM, idSegment, IdUnidadNegocio)
                ?? throw new InvalidOperationException(manager.Message);

            var table = new DataTable();
            table.Columns.Add("Codigo", typeof(string));
            // The second column is named Segmento only for grouping 4.
            table.Columns.Add(grouping == 4 ? "Segmento" : "BudgetAccount", typeof(string));
            table.Columns.Add("IdBudgetAccount", typeof(int));
            table.Columns.Add("id_departamento", typeof(int));
            table.Columns.Add("TieneNota", typeof(int));
            table.Columns.Add("StylesEnabled", typeof(bool));
            // Each year adds four amount columns, so a two-year range adds eight.
            for (int year = yearInit; year <= yearEnd; year++)
            {
                table.Columns.Add($"Presupuesto {year}", typeof(decimal));
                table.Columns.Add($"Ejercido {year}", typeof(decimal));
                table.Columns.Add($"Diferencia {year}", typeof(decimal));
                table.Columns.Add($"Cumplimiento {year}", typeof(double));
            }

            // Months are filtered here, in memory, on the Mes column of the query result.
            var rows = data.AsEnumerable().Where(r => periods.Contains(Convert.ToInt32(r["Mes"]))).ToList();
            // With no rows in the chosen months the table still gets a single closing row labelled
            // Sin registros, with zero amounts.
            if (rows.Count == 0)
            {
                AddClosingRow(table, "Sin registros", "", rows, yearInit, yearEnd);
                return table;
            }

            // Ids de los niveles superiores según el orden del ranking, para leer la prioridad de las notas.
            var parentIds = new Dictionary<string, int> { ["Cuentas maestras"] = idAccount, ["Cuentas de mayor"] = idBudgetAccountM, ["Segmentos"] = idSegment };
            // Rows are grouped by Id and ordered by the Codigo of each group's first row, and each
            // group becomes one grid row.
            foreach (var group in rows.GroupBy(r => Convert.ToInt32(r["Id"])).OrderBy(g => g.First()["Codigo"].ToString()))
            {
                DataRow row = table.NewRow();
                row[0] = group.First()["Codigo"].ToString();
                row[1] = group.First()["Nombre"].ToString();
                // For segments the key goes to id_departamento, otherwise to IdBudgetAccount, and
                // the other id is 0, as GetNameIdByRanked expects.
                row["IdBudgetAccount"] = grouping == 4 ? 0 : group.Key;
                row["id_departamento"] = grouping == 4 ? group.Key : 0;
                // The note lookup takes three ids in ranking order: the parents above this level,
                // then this row's id, then 0. A level-2 row with id 9 under a first-level id of 5
                // sends [5, 9, 0].
                List<int> noteIds = [0, 0, 0];
                for (int i = 0; i < tableLevel - 1; i++)
                    noteIds[i] = parentIds[RankedItems[i]];
                noteIds[tableLevel - 1] = group.Key;
                // TieneNota holds the priority the manager returns for those ids.
                row["TieneNota"] = manager.GetPriority(noteIds);
                // Only data rows enable styles, which tells them apart from the closing row.
                row["StylesEnabled"] = true;
                SetAmounts(row, group, yearInit, yearEnd);
                table.Rows.Add(row);
            }

            // TOTAL sums every filtered row, so it covers all the groups above it.
            AddClosingRow(table, "", "TOTAL", rows, yearInit, yearEnd);
            return table;
        }

        /// <summary>Renglón TOTAL o "Sin registros": ids en 0, sin nota ni estilos, con la suma de source.</summary>
        static void AddClosingRow(DataTable table, string codigo, string nombre, List<DataRow> source, int yearInit, int yearEnd)
        {
            DataRow row = table.NewRow();
            row[0] = codigo;
            row[1] = nombre;
            row["IdBudgetAccount"] = 0;
            row["id_departamento"] = 0;
            row["TieneNota"] = 0;
            row["StylesEnabled"] = false;
            SetAmounts(row, source, yearInit, yearEnd);
            table.Rows.Add(row);
        }

        /// <summary>
        /// Fills the per-year amounts from source; a year with no rows gets zeros.
        /// </summary>
        static void SetAmounts(DataRow row, IEnumerable<DataRow> source, int yearInit, int yearEnd)
        {
            for (int year = yearInit; year <= yearEnd; year++)
            {
                var ofYear = source.Where(r => Convert.ToInt32(r["Anio"]) == year).ToList();
                decimal presupuesto = ofYear.Sum(r => Convert.ToDecimal(r["Presupuesto"]));
                decimal ejercido = ofYear.Sum(r => Convert.ToDecimal(r["Ejercido"]));
                row[$"Presupuesto {year}"] = presupuesto;
                row[$"Ejercido {year}"] = ejercido;
                row[$"Diferencia {year}"] = presupuesto - ejercido;
                // Cumplimiento is a fraction, so 750 spent of 1000 budgeted gives 0.75, and a zero
                // budget gives 0 instead of dividing by zero.
                row[$"Cumplimiento {year}"] = presupuesto == 0 ? 0 : (double)(ejercido / presupuesto);
            }
        }

        static ExcelWorksheet AddSheet(ExcelPackage package, string name, DataTable table)
        {
            // Null or column-less tables add no sheet and return null.
            if (table == null || table.Columns.Count == 0) return null;
            string[] visible = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => !HiddenColumns.Contains(c)).ToArray();
            ExcelWorksheet sheet = package.Workbook.Worksheets.Add(name);
            // DefaultView.ToTable copies only the visible columns in the view's row order, and
            // true writes the column names as the header row.
            sheet.Cells["A1"].LoadFromDataTable(table.DefaultView.ToTable(false, visible), true);
            return sheet;
        }

        static string Save(ExcelPackage package, string fileName)
        {
            // Files are written to the current user's Documents folder.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName);
            package.SaveAs(new FileInfo(path));
            return $"Archivo exportado: {path}";
        }
    }
}
