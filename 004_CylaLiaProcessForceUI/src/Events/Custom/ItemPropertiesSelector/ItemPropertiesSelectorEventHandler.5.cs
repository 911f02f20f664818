/*
 * Handles the DORBEFEN_ItmPrpSct selector, which shows the Prps data table in matrix 5 with an
 * IsChecked column. Pressing item 1 flushes the matrix and records the selection with
 * ItemPropertiesDataTransferer. It then copies the description into the bound parent's PrpDesc,
 * saves through ItemPropertiesFormData, and closes the form. Item 2 records an empty selection
 * with the translated ignore message instead. The parent is found by searching Bindings for the
 * entry whose value is this form's UID; that entry's key is used as the parent form UID. Items 3,
 * 4 and 480000014 clear, set or invert every checkbox, and item 6 enables or disables controls
 * from the Ignore data source.
 */
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector
{
    [EnableEvent("DORBEFEN_ItmPrpSct")]
    class ItemPropertiesSelectorEventHandler : ApplicationItemEvent
    {

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                var form = itemEvent.CurrentForm;

                (form.Items.Item("5").Specific as Matrix).FlushToDataSource();

                ItemPropertiesDataTransferer.Add(form);
                // When no binding matches, FirstOrDefault yields a default pair whose Key is null,
                // and the IsNullOrEmpty check skips the parent update.
                var bindingKey = ItemPropertiesDataTransferer.Bindings.Where(x => x.Value == FormUID).FirstOrDefault().Key;
                if (!string.IsNullOrEmpty(bindingKey))
                {
                    // Forms.Item throws if the parent form is no longer open. The empty catch
                    // swallows that, and the selector still closes.
                    try
                    {
                        var parentForm = ConnectionHolder.Application.Forms.Item(bindingKey);
                        if (parentForm != null)
                        {
                            parentForm.DataSources.UserDataSources.Item("PrpDesc").ValueEx = ItemPropertiesDataTransferer.GetDescription(bindingKey);
                            // Save receives false on this path and true on the ignore path.
                            ItemPropertiesFormData.Save(form, parentForm.TypeEx, false);
                        }
                    }
                    catch
                    {
                    }
                }
                // Closes whether or not a parent form was found or updated.
                form.Close();
            }
            else if (itemEvent.ItemUID == "2")
            {
                var form = itemEvent.CurrentForm;
                // Records an empty value together with the translated ignore text under this
                // form's UID, before the same parent lookup as item 1.
                ItemPropertiesDataTransferer.Add(form.UniqueID, "", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore"));
                var bindingKey = ItemPropertiesDataTransferer.Bindings.Where(x => x.Value == FormUID).FirstOrDefault().Key;
                if (!string.IsNullOrEmpty(bindingKey))
                {
                    try
                    {
                        var parentForm = ConnectionHolder.Application.Forms.Item(bindingKey);
                        if (parentForm != null)
                        {
                            parentForm.DataSources.UserDataSources.Item("PrpDesc").ValueEx = ItemPropertiesDataTransferer.GetDescription(bindingKey);
                            ItemPropertiesFormData.Save(form, parentForm.TypeEx, true);
                        }
                    }
                    catch
                    {
                    }
                }

            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "6")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var ignoreValue = form.DataSources.UserDataSources.Item("Ignore").ValueEx;
                    // Controls stay enabled when Ignore is empty or "N"; any other value, for
                    // example "Y", disables them.
                    var canSource = string.IsNullOrEmpty(ignoreValue) || ignoreValue =="N";

                    form.Items.Item("9").Enabled = canSource;
                    form.Items.Item("10").Enabled = canSource;
                    form.Items.Item("7").Enabled = canSource;
                    form.Items.Item("5").Enabled = canSource;
                    (form.Items.Item("5").Specific as Matrix).Columns.Item("2").Editable = canSource;
                    form.Items.Item("3").Enabled = canSource;
                    form.Items.Item("480000014").Enabled = canSource;
                    form.Items.Item("4").Enabled = canSource;
                }
                catch
                {
                }
                finally
                {
                    // The empty catch hides missing items, and finally always unfreezes.
                    form.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "3")
            {

                var form = itemEvent.CurrentForm;
                DataTable data = form.DataSources.DataTables.Item("Prps");
                Matrix grid = form.Items.Item("5").Specific as Matrix;
                // Flushing first keeps edits in other columns, because LoadFromDataSourceEx
                // rewrites the whole matrix from the table.
                grid.FlushToDataSource();
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    data.SetValue("IsChecked", i, "N");
                }
                grid.LoadFromDataSourceEx(false);
            }
            else if (itemEvent.ItemUID == "480000014")
            {

                var form = itemEvent.CurrentForm;

                var data = form.DataSources.DataTables.Item("Prps");
                var grid = form.Items.Item("5").Specific as Matrix;
                grid.FlushToDataSource();

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    string cellValue = data.GetValue("IsChecked", i);
                    // Inverts each row: empty or "N" becomes "Y", and any other value becomes "N".
                    var value = !string.IsNullOrEmpty(cellValue) && cellValue != "N" ? "N" : "Y";
                    data.SetValue("IsChecked", i, value);
                }
                grid.LoadFromDataSourceEx(false);
            }
            else if (itemEvent.ItemUID == "4")
            {
                var form = itemEvent.CurrentForm;
                var data = form.DataSources.DataTables.Item("Prps");
                var grid = form.Items.Item("5").Specific as Matrix;
                grid.FlushToDataSource();

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // Marks every row as checked; the reload afterwards shows the change in the
                    // matrix.
                    data.SetValue("IsChecked", i, "Y");
                }
                grid.LoadFromDataSourceEx(false);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only the selector form type is routed to these handlers.
            return itemEvent.FormTypeEx == "DORBEFEN_ItmPrpSct";
        }
    }
}
