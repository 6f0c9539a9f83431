/*
 * Edits providers in a grid. When a cell edit ends, the editor's value is copied onto the row's
 * provider by column header, the name and RFC are checked as required, and the provider is then
 * inserted or updated. Save inserts when Provider_ID is 0 and updates otherwise. It attaches any
 * manager error to ProviderName and returns null on failure. A newly inserted provider takes its
 * ID from InsertedId, so later edits of the same row update it. A mouse-wheel handler passes
 * scrolling up to the parent element.
 */
using Logic.Managers.Util;
using Logic.Models;
using Logic.Models.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Logic;

namespace BrataVan
{
    public partial class FIN_FrmProviders : Window
    {
        public int _IdUsuario { get; set; }

        UTIL_ProviderManager _ProviderManager = new();

        public FIN_FrmProviders()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks the wheel event handled and raises a copy on the sender's parent, so scrolling
        /// over this control moves the containing element. If the parent is not a UIElement, the
        /// scroll is dropped.
        /// </summary>
        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                MouseWheelEventArgs eventArg = new(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender };

                if (((Control)sender).Parent is UIElement parent)
                    parent.RaiseEvent(eventArg);
            }
        }

        private void dgProviders_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Cancel)
                return;
            if (e.Row.Item is not UTIL_Provider provider)
                return;

            // Headers are compared with literal text, so renaming a column header in XAML stops
            // that column's value from reaching the provider.
            var header = e.Column.Header;

            if (header.Equals("Proveedor"))
            {
                string value = ((TextBox)e.EditingElement).Text;
                provider.ProviderName = value;
            }

            if (header.Equals("Concepto"))
            {
                string value = ((TextBox)e.EditingElement).Text;
                provider.ConceptCustom = value;
            }

            if (header.Equals("Extranjero"))
            {
                // IsChecked is nullable; the cast expects the check box to hold a definite true or
                // false.
                bool value = (bool)((CheckBox)e.EditingElement).IsChecked;
                provider.IsForeign = value;
            }

            if (header.Equals("Aduana"))
            {
                bool value = (bool)((CheckBox)e.EditingElement).IsChecked;
                provider.IsAduanal = value;
            }

            if (header.Equals("Servicios"))
            {
                bool value = (bool)((CheckBox)e.EditingElement).IsChecked;
                provider.IsServicios = value;
            }

            if (header.Equals("RFC"))
            {
                string value = ((TextBox)e.EditingElement).Text;
                provider.RFC = value;
            }

            if (header.Equals("Descuento MXN"))
            {
                string value = ((TextBox)e.EditingElement).Text;
                double amount = 0;
                // Currency signs and thousands separators are removed before parsing, so
                // "$1,250.50" becomes "1250.50" and then 1250.5. Text that still fails to parse
                // leaves the amount at 0.
                double.TryParse(value.Replace("$", "").Replace(",", ""), out amount);
                provider.DiscountMXN = amount;
            }

            if (header.Equals("Descuento USD"))
            {
                string value = ((TextBox)e.EditingElement).Text;
                double amount = 0;
                double.TryParse(value.Replace("$", "").Replace(",", ""), out amount);
                provider.DiscountUSD = amount;
            }

            if (header.Equals("Banco MXN"))
            {
                string value = ((TextBox)e.EditingElement).Text;
                provider.BankName = value;
            }
            if (header.Equals("Clabe MXN"))
            {
                string value = ((TextBox)e.EditingElement).Text;
                provider.Clabe = value;
            }
            if (header.Equals("Banco USD"))
            {
                string value = ((TextBox)e.EditingElement).Text;
                provider.BankNameUSD = value;
            }
            if (header.Equals("Clabe USD"))
            {
                string value = ((TextBox)e.EditingElement).Text;
                provider.ClabeUSD = value;
            }

            // Errors are cleared and checked again on every edit, so correcting a field removes
            // its earlier message. Only ProviderName and RFC are required here.
            provider.ClearAllErrors();
            if (String.IsNullOrEmpty(provider.ProviderName))
                provider.AddError("ProviderName", "El campo es requerido");

            if (String.IsNullOrEmpty(provider.RFC))
                provider.AddError("RFC", "El campo es requerido");
            
            // While a required field is empty, nothing is saved and the row keeps its errors for
            // display.
            if (!provider.HasErrors)
            {
                var save = Save(provider);
                if (save is not null)
                {
                    if (!save.HasErrors)
                    {
                        // On success Save returns the same provider it was given, now with no
                        // errors and, after an insert, with its new ID.
                        e.Row.Item = save;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the saved provider, or null. Null comes back when the manager reports failure,
        /// with the message attached to ProviderName, or when an exception is shown in a message
        /// box.
        /// </summary>
        UTIL_Provider Save(UTIL_Provider provider)
        {
            try
            {
                // A Provider_ID of 0 marks a provider not yet stored.
                if (provider.Provider_ID != 0)
                {
                    provider.IdUserModified = _IdUsuario;
                    _ProviderManager.Update(provider);

                    if (!_ProviderManager.Success)
                        provider.AddError("ProviderName", _ProviderManager.Message);
                    else
                    {
                        provider.ClearAllErrors();
                        return provider;
                    }
                        
                }
                else
                    if (provider.Provider_ID == 0)
                {
                    provider.IdUserCreated = _IdUsuario;
                    _ProviderManager.Insert(provider);

                    if (!_ProviderManager.Success)
                        provider.AddError("ProviderName", _ProviderManager.Message);
                    else
                    {
                        provider.ClearAllErrors();
                        // Keeping the new ID sends the next edit of this row down the update path
                        // instead of inserting it again.
                        provider.Provider_ID = _ProviderManager.InsertedId;
                        return provider;
                    }                  
                }
            }
            catch (Exception ex)
            {
                HandyControl.Controls.MessageBox.Show("Ocurrió un error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return null;
        }
    }

}
