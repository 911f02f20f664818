/*
 * Handles button presses on the item properties selector form and passes the chosen properties
 * back to the form bound to it. Before items "1" and "2" act, the code looks up the bound form
 * through ItemPropertiesDataTransferer.Bindings, where an entry's Value is the selector's UID and
 * its Key is the target form's UID. Item "1" stores the current matrix selection, while item "2"
 * stores an empty value with a translated ignore message. Either way, the resulting description
 * goes into the target form's "PrpDesc" user data source and the selector's data is saved under
 * the target form's type. After a press, item "6" enables or disables the selection controls, and
 * items "3", "480000014" and "4" clear, invert or set the "IsChecked" column of the "Prps" data
 * table behind matrix "5".
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools.DataTransferers;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using static CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector.ItemPropertiesFormData;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector
{
    using System.Linq;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.Tools.DataTransferers;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItmPrpSct")]
    internal  class ItemPropertiesSelectorEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Where is deferred, so this query only runs at the FirstOrDefault calls, after Add
            // has already been called.
            var existigProperties = ItemPropertiesDataTransferer.Bindings.Where(x => x.Value == FormUID);
            if (itemEvent.ItemUID == "1") {
                var form = itemEvent.CurrentForm;
                var matrix = form.Items.Item("5").Specific as SAPbouiCOM.Matrix;
                // Copies the user's edits in the matrix into its data source so that Add reads the
                // current check states.
                matrix.FlushToDataSource();
                ItemPropertiesDataTransferer.Add(form);
                // When no binding matches, Key is the default value, so the IsNullOrEmpty check
                // skips updating any target form.
                var formUId = existigProperties.FirstOrDefault(x => x.Value == FormUID).Key;
                if (!string.IsNullOrEmpty(formUId))
                {
                    try
                    {
                        var targetForm = ConnectionHolder.Application.Forms.Item(formUId);
                        if (targetForm != null)
                        {
                            // The description is read after Add, so it reflects the selection just
                            // stored.
                            targetForm.DataSources.UserDataSources.Item("PrpDesc").ValueEx = ItemPropertiesDataTransferer.GetDescription(formUId);
                            ItemPropertiesFormData.Save(form, targetForm.TypeEx, false);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure while updating the target form is shown on the status bar,
                        // and the selector is still closed below.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                // The selector closes whether or not a bound form was found or updated.
                form.Close();
            }
            else if (itemEvent.ItemUID == "2")
            {
                var form = itemEvent.CurrentForm;
                // Stores an empty value and the translated ignore message under this form's UID;
                // unlike item "1", this branch does not close the form.
                ItemPropertiesDataTransferer.Add(form.UniqueID, "", Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore"));
                var formUId = existigProperties.FirstOrDefault(x => x.Value == FormUID).Key;
                if (!string.IsNullOrEmpty(formUId))
                {
                    try
                    {
                        var targetForm = ConnectionHolder.Application.Forms.Item(formUId);
                        if (targetForm != null)
                        {
                            targetForm.DataSources.UserDataSources.Item("PrpDesc").ValueEx = ItemPropertiesDataTransferer.GetDescription(formUId);
                            // Same steps as for item "1", but Save receives true instead of false.
                            ItemPropertiesFormData.Save(form, targetForm.TypeEx, true);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                    var ignore_OldRate = form.DataSources.UserDataSources.Item("Ignore").ValueEx;
                    // An empty or "N" value of "Ignore" enables the controls; any other value,
                    // such as "Y", disables them.
                    var enabled = string.IsNullOrEmpty(ignore_OldRate) || ignore_OldRate == "N";
                    form.Items.Item("9").Enabled = enabled;
                    form.Items.Item("10").Enabled = enabled;
                    form.Items.Item("7").Enabled = enabled;
                    form.Items.Item("5").Enabled = enabled;
                    (form.Items.Item("5").Specific as SAPbouiCOM.Matrix).Columns.Item("2").Editable = enabled;
                    form.Items.Item("3").Enabled = enabled;
                    form.Items.Item("480000014").Enabled = enabled;
                    form.Items.Item("4").Enabled = enabled;
                }
                catch
                {
                }
                finally
                {
                    // Unfreezes in finally, so the form is redrawn even if looking up an item
                    // throws and the empty catch swallows it.
                    form.Freeze(false);
                }
            }

            else if (itemEvent.ItemUID == "3")
            {
                var form = itemEvent.CurrentForm;
                var dt = form.DataSources.DataTables.Item("Prps");
                var matrix = form.Items.Item("5").Specific as SAPbouiCOM.Matrix;
                // Flushing first keeps other column edits in the data table before
                // LoadFromDataSourceEx reloads the matrix from it.
                matrix.FlushToDataSource();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dt.SetValue("IsChecked", i, ("N"));
                }
                matrix.LoadFromDataSourceEx(false);
            }
            else if (itemEvent.ItemUID == "480000014")
            {
                var form = itemEvent.CurrentForm;
                var dt = form.DataSources.DataTables.Item("Prps");
                var matrix = form.Items.Item("5").Specific as SAPbouiCOM.Matrix;
                matrix.FlushToDataSource();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string isChecked = dt.GetValue("IsChecked", i);
                    string val;
                    // Inverts each row: for example, "" or "N" becomes "Y" and "Y" becomes "N".
                    if (string.IsNullOrEmpty(isChecked) || isChecked == "N")
                        val = "Y";
                    else
                        val = "N";

                    dt.SetValue("IsChecked", i, (val));
                }
                // Redisplays the matrix from the changed data table.
                matrix.LoadFromDataSourceEx(false);
            }
            else if(itemEvent.ItemUID == "4")
            {
                var form = itemEvent.CurrentForm;
                var dt = form.DataSources.DataTables.Item("Prps");
                var matrix = form.Items.Item("5").Specific as SAPbouiCOM.Matrix;
                matrix.FlushToDataSource();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Marks every row checked, the counterpart of item "3", which unchecks all
                    // rows.
                    dt.SetValue("IsChecked", i, ("Y"));
                } 
                matrix.LoadFromDataSourceEx(false);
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
            // Only events from forms of the selector's type reach the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_ItmPrpSct";
        }
    }
}
