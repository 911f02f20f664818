/*
 * Handles button presses on the form whose type is "DORBEFEN_ItmPrpSct", a property selection form
 * whose matrix "5" shows the "Prps" data table with an "IsChecked" column. Before button "1" or
 * "2" is processed, the chosen properties or an ignore description are stored through
 * ItemPropertiesDataTransferer. The handler then looks up the opener form bound to this form's
 * UID, copies the resulting description into the opener's "PrpDesc" user data source, and saves
 * the form data under the opener's type. After a press, buttons "3", "480000014" and "4" clear,
 * invert or set every check mark, and "6" turns the selection controls on or off according to the
 * "Ignore" flag.
 */
using CylaLia.ProcessForce.Tools.DataTransferers;
using NLog;
using SAPbouiCOM;
using System.Linq;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector
{
    [EnableEvent("DORBEFEN_ItmPrpSct")]
    class ItemPropertiesSelectorEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            string formUID = FormUID;
            if (itemEvent.ItemUID == "1")
            {
                var form = itemEvent.CurrentForm;
                (form.Items.Item("5").Specific as Matrix).FlushToDataSource();
                // The matrix is flushed just above so that Add reads the check marks the user has
                // just edited, not the values that were last loaded.
                ItemPropertiesDataTransferer.Add(form);
                // Bindings is searched by value. The value is this selector's UID and the key is
                // the opener's UID. If nothing matches, the Key tested below is null or empty and
                // the opener is left untouched.
                var match = ItemPropertiesDataTransferer.Bindings.Where(x => x.Value == formUID).FirstOrDefault();
                var openerFormUID = match.Key;
                if (!string.IsNullOrEmpty(openerFormUID))
                {
                    try
                    {
                        // Any exception raised while the opener is updated, for example because it
                        // is no longer open, is swallowed, and this form still closes.
                        var openerForm = ConnectionHolder.Application.Forms.Item(openerFormUID);
                        if (openerForm != null)
                        {
                            openerForm.DataSources.UserDataSources.Item("PrpDesc").ValueEx = ItemPropertiesDataTransferer.GetDescription(openerFormUID);
                            // The last argument is false on this confirm path and true on the
                            // ignore path of button "2".
                            ItemPropertiesFormData.Save(form, openerForm.TypeEx, false);
                        }
                    }
                    catch { }
                }
                form.Close();
            }
            if (itemEvent.ItemUID == "2")
            {
                var form = itemEvent.CurrentForm;
                // An empty value is stored together with the translated ignore text as the
                // description, so the opener's "PrpDesc" shows that text.
                ItemPropertiesDataTransferer.Add(form.UniqueID, "", Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore"));
                var match = ItemPropertiesDataTransferer.Bindings.Where(x => x.Value == formUID).FirstOrDefault();
                var openerFormUID = match.Key;
                if (!string.IsNullOrEmpty(openerFormUID))
                {
                    try
                    {
                        var openerForm = ConnectionHolder.Application.Forms.Item(openerFormUID);
                        if (openerForm != null)
                        {
                            openerForm.DataSources.UserDataSources.Item("PrpDesc").ValueEx = ItemPropertiesDataTransferer.GetDescription(openerFormUID);
                            ItemPropertiesFormData.Save(form, openerForm.TypeEx, true);
                        }
                    }
                    catch { }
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
                    string ignore = form.DataSources.UserDataSources.Item("Ignore").ValueEx;
                    // An empty "Ignore" value or "N" means properties are chosen, so the controls
                    // stay enabled. Any other value, such as "Y", disables them.
                    bool end = string.IsNullOrEmpty(ignore) || ignore == "N";
                    form.Items.Item("9").Enabled = end;
                    form.Items.Item("10").Enabled = end;
                    form.Items.Item("7").Enabled = end;
                    form.Items.Item("5").Enabled = end;
                    (form.Items.Item("5").Specific as Matrix).Columns.Item("2").Editable = end;
                    form.Items.Item("3").Enabled = end;
                    form.Items.Item("480000014").Enabled = end;
                    form.Items.Item("4").Enabled = end;
                }
                catch { }
                finally
                {
                    // The form is always unfrozen in finally, even when an item lookup throws and
                    // the empty catch swallows the error.
                    form.Freeze(false);
                }
            }
            if (itemEvent.ItemUID == "3")
            {
                var form = itemEvent.CurrentForm;
                var table = form.DataSources.DataTables.Item("Prps");
                var matrix = form.Items.Item("5").Specific as Matrix;
                // Edits are flushed first so they reach the table; LoadFromDataSourceEx then
                // redraws the matrix from that table.
                matrix.FlushToDataSource();
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.SetValue("IsChecked", i, "N");
                }
                matrix.LoadFromDataSourceEx(false);
            }
            if (itemEvent.ItemUID == "480000014")
            {
                var form = itemEvent.CurrentForm;
                var table = form.DataSources.DataTables.Item("Prps");
                var matrix = form.Items.Item("5").Specific as Matrix;
                matrix.FlushToDataSource();
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    string isChecked = table.GetValue("IsChecked", i);
                    // This toggles each row. For example, "Y" becomes "N", while "N" or an empty
                    // cell becomes "Y".
                    string newValue = string.IsNullOrEmpty(isChecked) || isChecked == "N" ? "Y" : "N";
                    table.SetValue("IsChecked", i, newValue);
                }
                matrix.LoadFromDataSourceEx(false);
            }
            if (itemEvent.ItemUID == "4")
            {
                var form = itemEvent.CurrentForm;
                var table = form.DataSources.DataTables.Item("Prps");
                var matrix = form.Items.Item("5").Specific as Matrix;
                matrix.FlushToDataSource();
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.SetValue("IsChecked", i, "Y");
                }
                matrix.LoadFromDataSourceEx(false);
            }
        }

        /// <summary>
        /// Nothing is done on load or resize.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the selector form type reach the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_ItmPrpSct";
        }
    }
}
