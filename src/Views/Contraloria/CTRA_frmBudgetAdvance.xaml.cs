using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Logic;
using System.Data;
using System.Windows.Data;
using System.Windows.Media;
using BrataVan.Helpers;
using BrataVan.ViewModel.Contraloria;
using BrataVan.Pages;
using Logic.Managers.Auth;

namespace BrataVan.Views.Contraloria
{
    /// <summary>
    /// Lógica de interacción para CTRA_FrmBudgetAdvance.xaml
    /// </summary>
    public partial class CTRA_FrmBudgetAdvance
    {
        /// <summary>
        /// User id given by the caller; it is copied to the view model, checked for the filtering
        /// permission and handed to the side menu and title bar pages.
        /// </summary>
        public int _IdUsuario { get; set; }
        public int currentIndex { get; set; }
        /// <summary>
        /// One slot per drill-down level, indexed as level - 1. GetExpandableData writes the id of
        /// the expanded row here, and btnOpenNotes_Click reads the ancestor ids back when
        /// opening notes from levels 2 and 3. Each window keeps its own list.
        /// </summary>
        public List<int> IdsAccounts = [0, 0, 0];

        /// <summary>
        /// Used only in the constructor, to check the filtering permission.
        /// </summary>
        AUT_UserManager userManager = new AUT_UserManager();
        /// <summary>
        /// Same instance as DataContext. Some handlers use this field and others cast DataContext,
        /// and GetExpandableData mixes both, so the two must stay the same object.
        /// </summary>
        BrataVan.ViewModel.Contraloria.BudgetAdvanceViewModel budgetViewModel;

        /// <summary>
        /// Rebuilt on every right-click as a schema-only Clone of the level-1 or level-2 table,
        /// filled with copies of the selected rows and shown inside the context menu.
        /// </summary>
        private DataTable _contextMenuTable;
        /// <summary>
        /// Used only by the level-3 right-click, to hold copies of the selected level-1 rows.
        /// </summary>
        private DataTable _contextMenuTable2;

        /// <summary>
        /// Items for cboMonths, with months numbered 1 to 12.
        /// </summary>
        List<int> Meses = [1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12];
        /// <summary>
        /// Set to false when the user lacks the "Filtrar Presupuestos" permission;
        /// ExportToExcel_Click passes it to the export.
        /// </summary>
        bool IsEnabled = true;

        /// <summary>
        /// Raised by every level's Sorting handler and cleared in
        /// dgLevel1_RowDetailsVisibilityChanged, which collapses the row instead of loading data
        /// while the flag is set.
        /// </summary>
        public bool IsSorting { get; set; }

        public CTRA_FrmBudgetAdvance(int idUsuario)
        {
            InitializeComponent();
            cboMonths.ItemsSource = Meses;
            _IdUsuario = idUsuario;

            // Without this permission the three filter panels collapse, and sp_filtro3 spans two
            // grid columns with a new margin to take the freed space.
            var IsAllowed = userManager.IsUserAllowed(_IdUsuario, "Filtrar Presupuestos");

            if (!IsAllowed)
            {
                IsEnabled = false;
                sp_filtro.Visibility = Visibility.Collapsed;
                filterRankItems.Visibility = Visibility.Collapsed;
                sp_filtro2.Visibility = Visibility.Collapsed;
                sp_filtro3.Margin = new Thickness(0, 10, 0, 10);
                Grid.SetColumnSpan(sp_filtro3, 2);
            }

            // The user id is set before SetUnidadesNegocio and PageLoad, which both run on this
            // instance. DataContext is assigned only after both calls return, so the bindings
            // attach to the prepared view model.
            budgetViewModel = new BudgetAdvanceViewModel();
            budgetViewModel._IdUsuario = _IdUsuario;
            budgetViewModel.SetUnidadesNegocio();
            progressBar.IsIndeterminate = true;
            budgetViewModel.PageLoad(progressBar);
            DataContext = budgetViewModel;
        }

        /// <summary>
        /// Levels 1 to 3 all route through FormatColumns, so their columns get the same formatting
        /// and hiding rules.
        /// </summary>
        private void dgLevel1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            FormatColumns(sender, e);
        }

        /// <summary>
        /// Toggles the details of the clicked row. The visibility change raises
        /// RowDetailsVisibilityChanged, and that handler loads the next level.
        /// </summary>
        private void dgLevel1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject originalSource = (DependencyObject)e.OriginalSource;

            // Evitar si el usuario da clic en un hipervínculo
            if (originalSource is System.Windows.Documents.Run)
                return;

            // Procesar el clic en la fila
            DependencyObject parent = originalSource;
            // Walks up the visual tree from the clicked element. A click outside any row, such as
            // on a header or empty space, ends with parent null and changes nothing.
            while (parent != null && !(parent is DataGridRow))
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }

            if (parent is DataGridRow row)
            {
                row.DetailsVisibility = row.DetailsVisibility == Visibility.Visible
                    ? Visibility.Collapsed
                    : Visibility.Visible;

                // Leaving the event unhandled lets the DataGrid still process the click, so
                // selection keeps working as usual.
                e.Handled = false;
            }
        }

        /// <summary>
        /// Runs when a level-1 row's details are loaded and fetches level-2 data. The row container
        /// is passed so deeper levels can climb to their ancestor grids.
        /// </summary>
        private async void dgLevel1_LoadingRowDetails(object sender, DataGridRowDetailsEventArgs e)
        {
            DataRowView? row = e.Row.Item as DataRowView;
            dgLevel1.Focus();
            if (row != null)
            {
                GetExpandableData(row, 1, e.Row);
            }
        }

        /// <summary>
        /// Decides what a details change on a level-1 row means: a placeholder row is ignored, the
        /// TOTAL row and changes caused by sorting are collapsed, opening loads level 2, and
        /// closing clears the level-2 table.
        /// </summary>
        private void dgLevel1_RowDetailsVisibilityChanged(object sender, DataGridRowDetailsEventArgs e)
        {
            DataRowView row = e.Row.Item as DataRowView;
            // A row whose first cell reads "Sin registros" is left exactly as it is.
            if (row[0].ToString().Equals("Sin registros")) return;

            string idAccount = row[1].ToString();
            // Column 1 is compared with TOTAL; that row is never left expanded.
            if(idAccount.Equals("TOTAL") || IsSorting) 
            {
                e.Row.DetailsVisibility = Visibility.Collapsed;
                // This always leaves IsSorting false, so only the first details change after a
                // sort is suppressed.
                IsSorting = IsSorting ? false : false;
            }
            else if (e.Row.DetailsVisibility == Visibility.Visible)
            {
                GetExpandableData(row, 1, e.Row);
            }
            else
            {
                // Collapsing replaces the level-2 table with an empty DataTable; the next
                // expansion refills it through GetExpandableData.
                BudgetAdvanceViewModel viewModel = DataContext as BudgetAdvanceViewModel;
                viewModel!.PresupuestosTableLvl2 = new DataTable();
            }
        }

        /// <summary>
        /// A nested grid would otherwise consume the wheel and stop the outer view from scrolling.
        /// The event is marked handled and a copy is raised on the logical Parent; if there is no
        /// UIElement parent, the wheel is simply dropped.
        /// </summary>
        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };

                if (((Control)sender).Parent is UIElement parent)
                    parent.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Space toggles the selected row's details just like a click. ContainerFromItem returns
        /// null when the row has no generated container, for example under virtualization, and then
        /// nothing happens and the key keeps its default behavior.
        /// </summary>
        private void dgLevel1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                var dataGrid = sender as DataGrid;

                if (dataGrid?.SelectedItem != null)
                {
                    var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(dataGrid.SelectedItem);

                    if (row != null)
                    {
                        row.DetailsVisibility = row.DetailsVisibility == Visibility.Visible
                            ? Visibility.Collapsed
                            : Visibility.Visible;

                        e.Handled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Every newly selected row has its details collapsed, so a row is closed at the moment it
        /// becomes selected.
        /// </summary>
        private void dgLevel1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var item in e.AddedItems)
            {
                var row = (DataGridRow)dgLevel1.ItemContainerGenerator.ContainerFromItem(item);

                if (row != null)
                    row.DetailsVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only raises IsSorting. e.Handled stays false, so the DataGrid still performs its own
        /// sort.
        /// </summary>
        private void dgLevel1_Sorting(object sender, DataGridSortingEventArgs e)
        {
            try
            {
                IsSorting = true;
                e.Handled = false;
            }
            catch(Exception ex)
            {
            }
        }

        private void dglevel2_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            FormatColumns(sender, e);
        }

        /// <summary>
        /// Same as level 1, one step deeper: an expanded level-2 row loads level-3 data.
        /// </summary>
        private void dglevel2_LoadingRowDetails(object sender, DataGridRowDetailsEventArgs e)
        {
            DataRowView? row = e.Row.Item as DataRowView;
            if (row != null)
            {
                GetExpandableData(row, 2, e.Row);
            }
        }

        /// <summary>
        /// Unlike level 1, there is no placeholder or sort check here. Only the TOTAL row is kept
        /// collapsed, and collapsing clears the level-3 table.
        /// </summary>
        private void dglevel2_RowDetailsVisibilityChanged(object sender, DataGridRowDetailsEventArgs e)
        {
            DataRowView row = e.Row.Item as DataRowView;

            string idAccount = row[1].ToString();
            if (idAccount.Equals("TOTAL"))
            {
                //para no expandir el total
                e.Row.DetailsVisibility = Visibility.Collapsed;
            }
            else if (e.Row.DetailsVisibility == Visibility.Visible)
            {
                GetExpandableData(row, 2, e.Row);
            }
            else
            {
                BudgetAdvanceViewModel viewModel = DataContext as BudgetAdvanceViewModel;
                viewModel!.PresupuestosTableLvl3 = new DataTable();
            }
        }


        /// <summary>
        /// Same wheel forwarding as UIElement_OnPreviewMouseWheel, but the parent comes from the
        /// visual tree instead of the logical Parent property. A sender that is not a DataGrid is
        /// ignored.
        /// </summary>
        private void dglevel2_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Handled) return; // Skip if already handled

            var dataGrid = sender as DataGrid;
            if (dataGrid == null) return;

            e.Handled = true; // Mark the event as handled

            // Find the outer DataGrid
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = dataGrid
            };

            if (VisualTreeHelper.GetParent(dataGrid) is UIElement parent)
            {
                parent.RaiseEvent(eventArg); // Raise the event to the parent DataGrid
            }
        }
        /// <summary>
        /// Same as the level-1 sort handler: it only raises IsSorting.
        /// </summary>
        private void dglevel2_Sorting(object sender, DataGridSortingEventArgs e)
        {
            try
            {
                IsSorting = true;
                e.Handled = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The grid is taken from sender rather than a named field, because level-2 grids live
        /// inside row details.
        /// </summary>
        private void dglevel2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var currentdata = sender as DataGrid;

            foreach (var item in e.AddedItems)
            {
                var row = (DataGridRow)currentdata.ItemContainerGenerator.ContainerFromItem(item);

                if (row != null)
                    row.DetailsVisibility = Visibility.Collapsed;
            }
        }

        private void dglevel2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
            }
        }

        /// <summary>
        /// A right-click on a level-2 grid shows the rows selected in the outer level-1 grid as a
        /// small table inside a context menu. With no level-1 selection, nothing happens.
        /// </summary>
        private void dglevel2_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (dgLevel1.SelectedItems.Count == 0) return;

            BudgetAdvanceViewModel budgetAdvanceViewModel = DataContext as BudgetAdvanceViewModel;
            _contextMenuTable = new DataTable();
            // Clone copies only the columns, so the menu table starts empty and gets one new row
            // per selected item.
            _contextMenuTable = budgetAdvanceViewModel.PresupuestosTableLvl1.Clone();

            // Crear el ContextMenu
            ContextMenu contextMenu = new ContextMenu();
            MenuItem menuHeaderLvl1 = new MenuItem();

            // Agregar elementos al DataGrid para cada fila seleccionada

            foreach (var item in dgLevel1.SelectedItems)
            {
                if (item is DataRowView row)
                {
                    DataRow _row = row.Row;
                    DataRow newRow = _contextMenuTable.NewRow();

                    // Copiar los valores de las columnas relevantes, excluyendo las ocultas
                    foreach (DataColumn col in _row.Table.Columns)
                    {
                        // IdBudgetAccount, TieneNota and StylesEnabled are not copied, so those
                        // cells stay at their column default in the copy. Both branches below copy
                        // the raw value.
                        if (!col.ColumnName.Equals("IdBudgetAccount") && !col.ColumnName.Equals("TieneNota") && !col.ColumnName.Equals("StylesEnabled"))
                        {
                            // Los valores de cantidania se copian sin formato
                            if (col.ColumnName.Contains("Pres") || col.ColumnName.Contains("Ejer"))
                                newRow[col.ColumnName] = _row[col.ColumnName];  // Acceder al valor sin formato
                            else
                                newRow[col.ColumnName] = _row[col.ColumnName];  // Mantener el valor original para otras columnas
                        }
                    }

                    _contextMenuTable.Rows.Add(newRow);  // Añadir la fila al DataTable
                }
            }

            // Crear DataGrid para mostrar la tabla en el menú contextual
            DataGrid contextDataGrid = new DataGrid
            {
                ItemsSource = _contextMenuTable.DefaultView,
                AutoGenerateColumns = true,  // Auto-generar columnas exceptuando las ocultas
                Width = 500,
            };

            // Columns whose name contains Pres, Ejer or Diferencia get a binding with the "C"
            // currency format; other columns keep the default binding.
            contextDataGrid.AutoGeneratingColumn += (s, p) => {
                // You can customize how each column is generated
                if (p.PropertyName.Contains("Pres") || p.PropertyName.Contains("Ejer") || p.PropertyName.Contains("Diferencia"))
                {
                    // Apply the StringFormat for currency when the column is auto-generated
                    if (p.Column is DataGridTextColumn textColumn)
                    {
                        textColumn.Binding = new Binding(p.PropertyName)
                        {
                            StringFormat = "C" // Currency format
                        };
                    }
                }
            };

            //Cabecero LVL 1
            StackPanel headerCombinedLvl1 = new StackPanel();
            headerCombinedLvl1.Children.Add(contextDataGrid);
            menuHeaderLvl1.Header = headerCombinedLvl1;
            contextMenu.Items.Add(menuHeaderLvl1);

            // The menu is attached to the outer grid, replacing any menu left from an earlier
            // right-click, and opened by setting IsOpen.
            dgLevel1.ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Level 3 uses the same shared column formatting.
        /// </summary>
        private void dglevel3_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            FormatColumns(sender, e);
        }
        /// <summary>
        /// Same forwarding to the logical parent as the other nested grids.
        /// </summary>
        private void dglevel3_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };

                if (((Control)sender).Parent is UIElement parent)
                    parent.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Level-3 rows load movement details instead of another grid level. Collapsing clears
        /// MovementsDetails, and the TOTAL row is kept closed.
        /// </summary>
        private void dglevel3_RowDetailsVisibilityChanged(object sender, DataGridRowDetailsEventArgs e)
        {
            DataRowView row = e.Row.Item as DataRowView;

            string idAccount = row[1].ToString();
            if (idAccount.Equals("TOTAL"))
            {
                //para no expandir el total
                e.Row.DetailsVisibility = Visibility.Collapsed;
            }
            else if (e.Row.DetailsVisibility == Visibility.Visible)
            {
                GetExpandableData(row, 3, e.Row);
            }
            else
            {
                BudgetAdvanceViewModel viewModel = DataContext as BudgetAdvanceViewModel;
                viewModel.MovementsDetails = new DataTable();
            }
        }

        /// <summary>
        /// Collapses details of newly selected rows in whichever level-3 grid raised the event.
        /// </summary>
        private void dglevel3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var currentdata = sender as DataGrid;

            foreach (var item in e.AddedItems)
            {
                var row = (DataGridRow)currentdata.ItemContainerGenerator.ContainerFromItem(item);

                if (row != null)
                    row.DetailsVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same as the other sort handlers: it only raises IsSorting.
        /// </summary>
        private void dglevel3_Sorting(object sender, DataGridSortingEventArgs e)
        {
            try
            {
                IsSorting = true;
                e.Handled = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// A right-click on a level-3 grid shows two tables: the rows selected in the enclosing
        /// level-2 grid and those selected in the level-1 grid above it. Both grids are reached by
        /// climbing from the sender with FindParent.
        /// </summary>
        private void dglevel3_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGrid _datagridLevel3 = sender as DataGrid;
            if (_datagridLevel3.SelectedItems.Count == 0) return;

            // The grid found here is expected to be the level-2 grid hosting this level-3 grid in
            // its row details. Its selection, not the sender's, fills _contextMenuTable.
            DataGrid datagridLevel2 = this.FindParent<DataGrid>(_datagridLevel3);

            BudgetAdvanceViewModel budgetAdvanceViewModel = DataContext as BudgetAdvanceViewModel;
            _contextMenuTable = new DataTable();
            _contextMenuTable = budgetAdvanceViewModel.PresupuestosTableLvl2.Clone();

            // Crear el ContextMenu
            ContextMenu contextMenu = new ContextMenu();
            MenuItem menuHeaderLvl2 = new MenuItem();
            MenuItem menuHeaderLvl3 = new MenuItem();

            // Agregar elementos al DataGrid para cada fila seleccionada
            foreach (var item in datagridLevel2.SelectedItems)
            {
                if (item is DataRowView row)
                {
                    DataRow _row = row.Row;
                    DataRow newRow = _contextMenuTable.NewRow();

                    // Copiar los valores de las columnas relevantes, excluyendo las ocultas
                    foreach (DataColumn col in _row.Table.Columns)
                    {
                        if (!col.ColumnName.Equals("IdBudgetAccount") && !col.ColumnName.Equals("TieneNota") && !col.ColumnName.Equals("StylesEnabled"))
                        {
                            // Los valores de cantidania se copian sin formato
                            if (col.ColumnName.Contains("Pres") || col.ColumnName.Contains("Ejer"))
                                newRow[col.ColumnName] = _row[col.ColumnName];  // Acceder al valor sin formato
                            else
                                newRow[col.ColumnName] = _row[col.ColumnName];  // Mantener el valor original para otras columnas
                        }
                    }

                    _contextMenuTable.Rows.Add(newRow);  // Añadir la fila al DataTable
                }
            }

            // Crear DataGrid para mostrar la tabla en el menú contextual
            DataGrid contextDataGridLvl2 = new DataGrid
            {
                ItemsSource = _contextMenuTable.DefaultView,
                AutoGenerateColumns = true,  // Auto-generar columnas exceptuando las ocultas
                Width = 500,
            };

            contextDataGridLvl2.AutoGeneratingColumn += (s, p) => {
                // You can customize how each column is generated
                if (p.PropertyName.Contains("Pres") || p.PropertyName.Contains("Ejer") || p.PropertyName.Contains("Diferencia"))
                {
                    // Apply the StringFormat for currency when the column is auto-generated
                    if (p.Column is DataGridTextColumn textColumn)
                    {
                        textColumn.Binding = new Binding(p.PropertyName)
                        {
                            StringFormat = "C" // Currency format
                        };
                    }
                }
            };

            // Climbs once more to reach the level-1 grid; its selected rows fill
            // _contextMenuTable2 using the same column filter.
            DataGrid datagridLevel1 = this.FindParent<DataGrid>(datagridLevel2);
            // Crear la tabla del nivel 1
            _contextMenuTable2 = new DataTable();
            _contextMenuTable2 = budgetAdvanceViewModel.PresupuestosTableLvl1.Clone();

            // Agregar elementos al DataGrid para cada fila seleccionada
            foreach (var item in datagridLevel1.SelectedItems)
            {
                if (item is DataRowView row)
                {
                    DataRow _row = row.Row;
                    DataRow newRow = _contextMenuTable2.NewRow();

                    // Copiar los valores de las columnas relevantes, excluyendo las ocultas
                    foreach (DataColumn col in _row.Table.Columns)
                    {
                        if (!col.ColumnName.Equals("IdBudgetAccount") && !col.ColumnName.Equals("TieneNota") && !col.ColumnName.Equals("StylesEnabled"))
                        {
                            // Los valores de cantidania se copian sin formato
                            if (col.ColumnName.Contains("Pres") || col.ColumnName.Contains("Ejer"))
                                newRow[col.ColumnName] = _row[col.ColumnName];  // Acceder al valor sin formato
                            else
                                newRow[col.ColumnName] = _row[col.ColumnName];  // Mantener el valor original para otras columnas
                        }
                    }

                    _contextMenuTable2.Rows.Add(newRow);  // Añadir la fila al DataTable
                }
            }

            // Crear DataGrid para mostrar la tabla en el menú contextual
            DataGrid contextDataGridLvl1 = new DataGrid
            {
                ItemsSource = _contextMenuTable2.DefaultView,
                AutoGenerateColumns = true,  // Auto-generar columnas exceptuando las ocultas
                Width = 500,
            };

            contextDataGridLvl1.AutoGeneratingColumn += (s, p) => {
                // You can customize how each column is generated
                if (p.PropertyName.Contains("Pres") || p.PropertyName.Contains("Ejer") || p.PropertyName.Contains("Diferencia"))
                {
                    // Apply the StringFormat for currency when the column is auto-generated
                    if (p.Column is DataGridTextColumn textColumn)
                    {
                        textColumn.Binding = new Binding(p.PropertyName)
                        {
                            StringFormat = "C" // Currency format
                        };
                    }
                }
            };

            //Cabecero LVL 1
            StackPanel headerCombinedLvl1 = new StackPanel();
            headerCombinedLvl1.Children.Add(contextDataGridLvl1);
            // The first menu item holds the level-1 table and the second the level-2 table, so the
            // menu reads from the outer level to the inner one.
            menuHeaderLvl2.Header = headerCombinedLvl1;

            //Cabecero LVL 2
            StackPanel headerCombinedLvl2 = new StackPanel();
            headerCombinedLvl2.Children.Add(contextDataGridLvl2);
            menuHeaderLvl3.Header = headerCombinedLvl2;

            contextMenu.Items.Add(menuHeaderLvl2);
            contextMenu.Items.Add(menuHeaderLvl3);

            // As in the level-2 handler, the menu is hung on dgLevel1 and opened at once.
            dgLevel1.ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
            // Marking the event handled stops it from bubbling further to the enclosing grids.
            e.Handled = true;
        }

        private void dglevelMovDetails_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Si es la columna de importe, la formateamos automáticamente como moneda
            if (e.Column is DataGridTextColumn hyperlinkColumn) // Check for the DataGridTextColumn header
            {
                if (e.Column.Header.ToString().Contains("Importe"))
                {
                    hyperlinkColumn.Binding = new Binding(e.PropertyName)
                    {
                        StringFormat = "C2" // Currency format
                    };
                }
            }
        }

        /// <summary>
        /// Same forwarding to the logical parent as the other nested grids.
        /// </summary>
        private void dglevelMovDetails_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };

                if (((Control)sender).Parent is UIElement parent)
                    parent.RaiseEvent(eventArg);
            }
        }

        // Método para obtener la fila seleccionada de un DataGrid antecesor
        private DataRowView GetAntecesorRowView(DataGridRow row, int iterator, int level)
        {
            // Buscar el DataGrid padre del DataGridRow
            DependencyObject dep = row;
            // The first lookup is expected to give the grid holding row, which is the expanded
            // level's grid. The loop then climbs one more grid for each step from iterator up to
            // level. For level 3 and iterator 1 it climbs twice and ends on the level-1 grid; for
            // iterator 2 it climbs once and ends on the level-2 grid.
            DataGrid parentDataGrid = this.FindParent<DataGrid>(dep);
            for (int i = iterator; i < level; i++)
            {
                parentDataGrid = this.FindParent<DataGrid>(parentDataGrid);
            }


            // Verificar si el DataGrid padre tiene una fila seleccionada
            if (parentDataGrid != null)
            {
                // Si existe una fila seleccionada en el DataGrid padre, la retornamos
                if (parentDataGrid != null && parentDataGrid.SelectedItem != null)
                {
                    // This relies on the expanded ancestor row also being that grid's selected
                    // row. Null is returned when nothing is selected or no grid was found.
                    return parentDataGrid.SelectedItem as DataRowView;
                }
            }
            return null;

        }

        /// <summary>
        /// Loads the data under an expanded row, where level is the grid the row belongs to (1 to
        /// 3). Levels 1 and 2 seed the next level's table using a grouping read from RankedItems,
        /// and level 3 requests movement details. The ids for every grouping from level 1 down to
        /// the row are gathered first, and all of them go to the view model.
        /// </summary>
        private void GetExpandableData(DataRowView row, int level, DataGridRow rowExpanded)
        {

            try
            {                
                int idBudgetAccount1 = 0;
                bool isDetailRequested = level == 3;
                

                progressBar.IsIndeterminate = true;
                progressBar.Visibility = Visibility.Visible;

                // Obtengo el viewmodel 
                BudgetAdvanceViewModel viewModel = DataContext as BudgetAdvanceViewModel;

                string typeRank = "";
                if (!isDetailRequested)
                {
                    // RankedItems is indexed from 0 for level 1, so RankedItems[level] is the
                    // grouping of the child grid about to be filled. Expanding a level-1 row, for
                    // example, reads entry 1.
                    typeRank = viewModel!.RankedItems[level];
                }

                int levelint = 1;
                // The grouping name becomes the numeric code passed to SeedData: Cuentas maestras
                // gives 1, Cuentas de mayor 2 and Segmentos 4. Any other name, and level 3, keep
                // 1.
                switch (typeRank)
                {
                    case "Cuentas maestras":
                        levelint = 1;
                        break;
                    case "Cuentas de mayor":
                        levelint = 2;
                        break;
                    case "Segmentos":
                        levelint = 4;
                        break;
                    default:
                        break;
                }

                int YearInit = viewModel!.YearInit;
                int YearEnd = viewModel.YearEnd;
                if ((bool)rdAllYear.IsChecked)
                {
                    YearInit = viewModel.YearInit;
                    YearEnd = viewModel.YearInit;
                }

                int month = viewModel.SelectedMonth;
                if ((bool)rdAllYear.IsChecked)
                {
                    month = 0;
                }

                int idAccount = 0;
                int idBudgetAccountM = 0;
                int idSegment = 0;
                int KeyCollectionLvl = level - 1;
                // Walks from the expanded level up to level 1, and RankedItems[i - 1] says which
                // id each level supplies. The expanded row gives its own id at i == level, and
                // only that id is stored in IdsAccounts; upper levels read the selected row of
                // their ancestor grid. Example: with the ranking Segmentos then Cuentas maestras
                // and a level-2 row expanded, i = 2 puts IdBudgetAccount into idAccount and
                // IdsAccounts[1], and i = 1 puts the level-1 row's id_departamento into idSegment.
                for (int i = level; i > 0; i--)
                {
                    switch (viewModel!.RankedItems[i - 1])
                    {
                        case "Cuentas maestras":
                            {
                                if (i == level)
                                {

                                    // Both account groupings read their id from IdBudgetAccount,
                                    // while segments read it from id_departamento. A DBNull value,
                                    // a missing column or a null ancestor row throws, and the
                                    // catch below handles it.
                                    idAccount = Convert.ToInt32(row["IdBudgetAccount"]);
                                    IdsAccounts[level - 1] = idAccount;
                                }
                                else
                                {
                                    var rowLvl = GetAntecesorRowView(rowExpanded, i, level);
                                    idAccount = Convert.ToInt32(rowLvl["IdBudgetAccount"]);
                                }
                            }
                            break;
                        case "Cuentas de mayor":
                            {
                                if (i == level)
                                {
                                    idBudgetAccountM = Convert.ToInt32(row["IdBudgetAccount"]);
                                    IdsAccounts[level - 1] = idBudgetAccountM;

                                }
                                else
                                {
                                    var rowLvl = GetAntecesorRowView(rowExpanded, i, level);
                                    idBudgetAccountM = Convert.ToInt32(rowLvl["IdBudgetAccount"]);
                                }
                            }
                            break;
                        case "Segmentos":
                            {
                                if (i == level)
                                {
                                    idSegment = Convert.ToInt32(row["id_departamento"]);
                                    IdsAccounts[level - 1] = idSegment;
                                }
                                else
                                {
                                    var rowLvl = GetAntecesorRowView(rowExpanded, i, level);
                                    idSegment = Convert.ToInt32(rowLvl["id_departamento"]);
                                }
                            }
                            break;

                        default:
                            break;

                    }
                }

                // Ids for groupings that do not appear in the ranking stay 0 in the tuple. Levels
                // 1 and 2 send the level code with the view model's period list and year range,
                // level 3 omits the code and calls SeedDetailsData instead, and the progress bar
                // goes along with either call.
                if (!isDetailRequested)
                { 
                    viewModel.SeedData((levelint, budgetViewModel.Periods, viewModel.YearInit, viewModel.YearEnd, idAccount, idBudgetAccountM, idSegment), level, progressBar);
                }
                else
                {
                    viewModel.SeedDetailsData((budgetViewModel.Periods, viewModel.YearInit, viewModel.YearEnd, idAccount, idBudgetAccountM, idSegment), level, progressBar);                    
                }


            }
            catch (Exception ex)
            {
                // Any failure hides the progress bar and shows the exception message as an error
                // toast.
                progressBar.IsIndeterminate = false;
                progressBar.Visibility = Visibility.Collapsed;
                HandyControl.Controls.Growl.Error(ex.Message);
            }
        }

        private void FormatColumns(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                // Label columns get a background keyed on TieneNota: 1, 2 and 3 each have their
                // own color and 0 is transparent. Any other value matches no trigger and keeps the
                // default look. btnOpenNotes_Click writes TieneNota when a notes window closes,
                // which recolors the cell.
                if (e.PropertyName == "BudgetAccount" || e.PropertyName == "Segmento")
                {
                    // Crear el estilo para la celda
                    var style = new Style(typeof(DataGridCell));

                    // Trigger 1 : Si TieneNota == 1
                    var trigger1 = new DataTrigger
                    {
                        Binding = new Binding("TieneNota"),
                        Value = 1,
                        Setters =
                        {
                            new Setter(Control.BackgroundProperty, new SolidColorBrush(Color.FromRgb(255, 120, 120))),
                            new Setter(Control.BorderBrushProperty, Brushes.Transparent),
                            new Setter(Control.BorderThicknessProperty, new Thickness(0))
                        }
                    };

                    // Trigger 2 : Si TieneNota == 2
                    var trigger2 = new DataTrigger
                    {
                        Binding = new Binding("TieneNota"),
                        Value = 2,
                        Setters =
                        {
                            new Setter(Control.BackgroundProperty, new SolidColorBrush(Color.FromRgb(255, 192, 0))),
                            new Setter(Control.BorderBrushProperty, Brushes.Transparent),
                            new Setter(Control.BorderThicknessProperty, new Thickness(0))
                        }
                    };

                    // Trigger 3 : Si TieneNota == 3
                    var trigger3 = new DataTrigger
                    {
                        Binding = new Binding("TieneNota"),
                        Value = 3,
                        Setters =
                        {
                            new Setter(Control.BackgroundProperty, new SolidColorBrush(Color.FromRgb(146, 205, 220))),
                            new Setter(Control.BorderBrushProperty, Brushes.Transparent),
                            new Setter(Control.BorderThicknessProperty, new Thickness(0))
                        }
                    };

                    // Trigger 4: Si TieneNota == 0
                    var trigger4 = new DataTrigger
                    {
                        Binding = new Binding("TieneNota"),
                        Value = 0,
                        Setters =
                        {
                            new Setter(Control.BackgroundProperty, Brushes.Transparent),
                            new Setter(Control.BorderBrushProperty, Brushes.Transparent),
                            new Setter(Control.BorderThicknessProperty, new Thickness(0))
                        }
                    };
                    // Añadir triggers al estilo
                    style.Triggers.Add(trigger1);
                    style.Triggers.Add(trigger2);
                    style.Triggers.Add(trigger3);
                    style.Triggers.Add(trigger4);

                    e.Column.CellStyle = style;
                    // A minimum width of 320 keeps the label text readable.
                    e.Column.MinWidth = 320;
                }

                // Diferencia columns color their text through NegativeValueToColorConverter bound
                // to the same value, are aligned right and centered, and get a WhiteSmoke cell
                // background.
                if (e.PropertyName.Contains("Diferencia"))
                {
                    var converter = new NegativeValueToColorConverter();

                    if (e.Column is DataGridTextColumn textColumn)
                    {
                        var binding = new Binding(e.PropertyName)
                        {
                            Converter = new NegativeValueToColorConverter()
                        };
                        Style setterElementStyle = new Style(typeof(TextBlock));
                        setterElementStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, binding));
                        setterElementStyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
                        setterElementStyle.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                        textColumn.ElementStyle = setterElementStyle;
                    }

                    Style style = new Style(typeof(DataGridCell));
                    style.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.WhiteSmoke));
                    e.Column.CellStyle = style;
                }

                // Cumplimiento columns get the same treatment with GreaterThanColorConverter.
                if (e.PropertyName.Contains("Cumplimiento"))
                {
                    var converter = new GreaterThanColorConverter();

                    if (e.Column is DataGridTextColumn textColumn)
                    {


                        var binding = new Binding(e.PropertyName)
                        {
                            Converter = new GreaterThanColorConverter()
                        };
                        Style setterElementStyle = new Style(typeof(TextBlock));
                        setterElementStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, binding));
                        setterElementStyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
                        setterElementStyle.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                        textColumn.ElementStyle = setterElementStyle;
                    }

                    Style style = new Style(typeof(DataGridCell));
                    style.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.WhiteSmoke));
                    e.Column.CellStyle = style;
                }

                // Replacing Binding here keeps the ElementStyle set above and changes only the
                // displayed text. Diferencia values therefore show two decimals with a currency
                // symbol.
                if (e.Column is DataGridTextColumn hyperlinkColumn) // Check for the DataGridTextColumn header
                {
                    if (e.Column.Header.ToString().Contains("Diferencia"))
                    {
                        hyperlinkColumn.Binding = new Binding(e.PropertyName)
                        {
                            StringFormat = "C2" // Currency format
                        };
                    }
                }

                // P2 multiplies by 100, so a stored ratio of 0.8525 displays as 85.25 with a
                // percent sign. The value is expected as a fraction, not on a 0 to 100 scale.
                if (e.Column is DataGridTextColumn hyperlinkColumn1) // Check for the DataGridTextColumn header
                {
                    if (e.Column.Header.ToString().Contains("Cumplimiento"))
                    {
                        hyperlinkColumn1.Binding = new Binding(e.PropertyName)
                        {
                            StringFormat = "P2" // Percent format
                        };
                    }
                }

                // Id columns stay in the table because GetExpandableData and the notes button read
                // them, but they are hidden from view.
                if (e.Column.Header.ToString() == "IdBudgetAccount" || e.Column.Header.ToString() == "id_departamento")
                {
                    // Ocultar las columnas de identificadores
                    e.Column.Visibility = Visibility.Collapsed;
                }

                // TieneNota also stays in the table because the cell style triggers bind to it.
                if (e.Column.Header.ToString() == "TieneNota" || e.Column.Header.ToString() == "StylesEnabled")
                {
                    // Ocultar las columnas de control
                    e.Column.Visibility = Visibility.Collapsed;
                }

                // Si es una columna de presupuesto o ejercido, la formateamos automáticamente como moneda
                if (e.Column is DataGridTextColumn hyperlinkColumnCant) // Check for the DataGridTextColumn header
                {
                    // Because Contains is used, any header with Pres or Ejer anywhere in it gets
                    // C2.
                    if (e.Column.Header.ToString().Contains("Pres") || e.Column.Header.ToString().Contains("Ejer"))
                    {
                        hyperlinkColumnCant.Binding = new Binding(e.PropertyName)
                        {
                            StringFormat = "C2" // Currency format
                        };
                    }
                }

            }
            catch (Exception ex)
            {
            }
        }

        #region "UI Methods"
        /// <summary>
        /// Fills the side menu and title bar frames once the window has loaded, passing the user
        /// id, and this window to the title bar.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SideMenu.Navigate(new UTIL_PageSideMenu(_IdUsuario));
            TitleBar.Navigate(new UTIL_PageTitleBar(this, _IdUsuario, "AVANCE PRESUPUESTAL"));
        }

        #endregion

        // Cuando se entra al área del Border con un objeto arrastrado
        private void Border_DragEnter(object sender, DragEventArgs e)
        {
            // Accepting a move effect lets the drop go through to Border_Drop.
            e.Effects = DragDropEffects.Move;
        }

        // Cuando se presiona el botón izquierdo del mouse en un Border
        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each Border's DataContext is a string item. The view model learns which item is
            // being dragged before DoDragDrop starts. DoDragDrop blocks until the drag ends, so
            // DropItem on the target runs while this call is still pending.
            if (sender is Border border && border.DataContext is string item)
            {
                // Aquí llamas a la función de ViewModel para comenzar el arrastre
                BudgetAdvanceViewModel viewModel = DataContext as BudgetAdvanceViewModel;
                viewModel?.StartDrag(item);

                // Inicia el arrastre y pasa el item completo
                DragDrop.DoDragDrop(border, item, DragDropEffects.Move);
            }
        }


        // Cuando se suelta un objeto en el Border
        private void Border_Drop(object sender, DragEventArgs e)
        {
            // Only the target's string is passed here; the dragged item reached the view model
            // earlier, through StartDrag.
            if (sender is Border border && border.DataContext is string item)
            {
                // Aquí llamas a la función de ViewModel para soltar el objeto
                BudgetAdvanceViewModel viewModel = DataContext as BudgetAdvanceViewModel;
                viewModel?.DropItem(item);
            }
        }


        /// <summary>
        /// Reloads level 1 with the current filters. In whole-year mode, YearEnd is first forced to
        /// YearInit so the range covers a single year.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            progressBar.IsIndeterminate = true;
            progressBar.Visibility = Visibility.Visible;

            var viewModel = DataContext as BudgetAdvanceViewModel;
            if((bool)rdAllYear.IsChecked)
            {
                viewModel.YearEnd = viewModel.YearInit;
                // If no month is selected, the user is warned and nothing is loaded.
                if (!budgetViewModel.GetSelectedMoths())
                {
                    MessageBox.Show("Debes seleccionar al menos un mes");
                    progressBar.Visibility = Visibility.Collapsed;
                    return;
                }
            }
            viewModel?.PageLoad(progressBar);
        }

        /// <summary>
        /// Checked can fire while InitializeComponent is still creating controls, so the null check
        /// skips that early call. Period mode enables the year range and month combo and disables
        /// txtAllYear.
        /// </summary>
        private void rdPeriod_Checked(object sender, RoutedEventArgs e)
        {
            if (txtYearInit == null) return;

            txtYearInit.IsEnabled = true;
            txtYearEnd.IsEnabled = true;
            cboMonths.IsEnabled = true;
            cb_departamento.IsEditable = false;
            txtAllYear.IsEnabled = false;            
        }
        /// <summary>
        /// Whole-year mode is the reverse: the year range and month combo are disabled, while
        /// txtAllYear is enabled and cb_departamento becomes editable.
        /// </summary>
        private void rdAllYear_Checked(object sender, RoutedEventArgs e)
        {
            txtYearInit.IsEnabled = false;
            txtYearEnd.IsEnabled = false;
            cboMonths.IsEnabled = false;
            if(txtAllYear != null)
            {
                txtAllYear.IsEnabled = true;
                cb_departamento.IsEditable = true;
            }
        }

        private void ExportToExcel_Click(object sender, RoutedEventArgs e)
        {                      
            // The permission flag from the constructor goes along with the export, and the
            // returned text is shown as it is.
            MessageBox.Show(budgetViewModel.ExportToExcel(this.IsEnabled));
        }

        /// <summary>
        /// Opens the notes window for the clicked row. The row comes from the button's Tag, and its
        /// level from the Name of the DataGrid around the button.
        /// </summary>
        private void btnOpenNotes_Click(object sender, RoutedEventArgs e)
        {
            // Ranking names in display order; GetNameIdByRanked turns each one into the id column
            // to read from the row.
            var arrNames = budgetViewModel.GetOrderItemsRanked();
            List<int> arrNotes = [0,0,0];

            // Obtén el botón que activó el evento
            var button = sender as Button;
            if (button != null)
            {
                var rowView = button.Tag as DataRowView; // Obtén la fila desde el Tag
                if (rowView != null)
                {
                    // Accede al DataGrid padre del botón
                    var parentDataGrid = this.FindAncestor<DataGrid>(button);
                    if (parentDataGrid != null)
                    {
                        object value;
                        // A button at level n fills slot n-1 from its own row and the upper slots
                        // from IdsAccounts, which GetExpandableData filled when those ancestors
                        // were expanded. Example: a button in dglevel3 gives [IdsAccounts[0],
                        // IdsAccounts[1], row id]. Any other grid name leaves all three slots at
                        // 0.
                        switch (parentDataGrid.Name)
                        {
                            case "dgLevel1":
                                value = rowView[budgetViewModel.GetNameIdByRanked(arrNames[0])];
                                arrNotes[0] = Convert.ToInt32(value);
                                break;
                            case "dglevel2":
                                value = rowView[budgetViewModel.GetNameIdByRanked(arrNames[1])];
                                arrNotes[1] = Convert.ToInt32(value);
                                arrNotes[0] = IdsAccounts[0];
                                break;
                            case "dglevel3":
                                value = rowView[budgetViewModel.GetNameIdByRanked(arrNames[2])];
                                arrNotes[2] = Convert.ToInt32(value);
                                arrNotes[1] = IdsAccounts[1];
                                arrNotes[0] = IdsAccounts[0];
                                break;
                        }
                    }
                }
                // Llama al método de notas y actualiza la fila
                var notes = new ViewNotesPanel(arrNotes);

                // When the notes window closes, its priority is written to TieneNota, and the
                // FormatColumns triggers then recolor the row's label cell.
                notes.Closed += (s, args) =>
                {
                    int colorValue = notes.GetPriority();
                    rowView["TieneNota"] = colorValue;
                };
                notes.Show();
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T in
        /// pre-order, or null when there is none. The parent itself is not tested.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Recorrer todos los hijos del DependencyObject actual
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // Si el hijo es del tipo T, lo retornas
                if (child != null && child is T)
                {
                    return (T)child;
                }

                // Si no es del tipo buscado, buscar en los hijos del hijo
                var foundChild = FindVisualChild<T>(child);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            // Si no se encuentra, retornar null
            return null;
        }
        /// <summary>
        /// Exports logs for a date range. An empty picker counts as today, so with both pickers
        /// empty the range is today to today.
        /// </summary>
        private void ExportLogsToExcel_Click(object sender, RoutedEventArgs e)
        {
            // Verifica que haya fechas seleccionadas
            DateTime? fechaInicio = FechaInicioPicker.SelectedDate;
            DateTime? fechaFin = FechaFinPicker.SelectedDate;

            DateTime ft = fechaInicio ?? DateTime.Today;
            DateTime sd = fechaFin ?? DateTime.Today;
            
            // Both dates go to the view model as yyyy-MM-dd text, and the message it returns is
            // shown to the user.
            string FechaInicio = ft.ToString("yyyy-MM-dd");
            string FechaFin = sd.ToString("yyyy-MM-dd");
            MessageBox.Show(budgetViewModel.ExportLogs(FechaInicio, FechaFin));
        }
    }
}
