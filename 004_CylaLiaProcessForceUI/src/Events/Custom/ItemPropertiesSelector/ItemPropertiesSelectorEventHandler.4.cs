/*
 * Handles button presses on the item-properties selector form. Item 1 flushes the property matrix,
 * stores the selection, writes its description back to the calling form and closes the selector;
 * item 2 stores an empty selection with a translated ignore text and writes that back instead. The
 * calling form is found through the Bindings entry whose value is this selector's UID. After-press
 * handlers enable or disable the editing controls from the Ignore flag, or clear, invert or set
 * every row's IsChecked value in the Prps table, always flushing the matrix first and reloading it
 * afterwards.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools.DataTransferers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector
{
    [EnableEvent("DORBEFEN_ItmPrpSct")]
    [PostSharp.Patterns.Diagnostics.Log]
    internal class ItemPropertiesSelectorEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var myFormUID = FormUID;

            if (itemEvent.ItemUID == "1")
            {
                // The matrix is flushed so the data source holds the checks made on screen before
                // the form is passed to Add.
                var form = itemEvent.CurrentForm;
                (((Matrix) form.Items.Item("5").Specific)).FlushToDataSource();

                ItemPropertiesDataTransferer.Add(form);

                // This is a reverse lookup: the binding's value is this selector's UID and its key
                // is the calling form's UID.
                var item = ItemPropertiesDataTransferer.Bindings.FirstOrDefault( x => x.Value == myFormUID );

                String formUID = item.Key;

                // An empty or null key means no calling form is bound, so the write-back is
                // skipped.
                if (!String.IsNullOrEmpty(formUID))
                {
                    try
                    {
                        // If the calling form is no longer open, the failed lookup ends in the
                        // catch, which shows the message on the status bar.
                        var newForm = ConnectionHolder.Application.Forms.Item(formUID);
                        if (newForm != null)
                        {
                            newForm.DataSources.UserDataSources.Item("PrpDesc").ValueEx = ItemPropertiesDataTransferer.GetDescription(formUID);
                            // The final flag is false on this path and true on the item 2 path; it
                            // is the only argument that differs between the two saves.
                            ItemPropertiesFormData.Save(form, newForm.TypeEx, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }


                // The selector closes after OK even when no calling form was found or the
                // write-back failed; a failed write-back is reported on the status bar.
                form.Close();
            }
            else if (itemEvent.ItemUID == "2")
            {
                var form = itemEvent.CurrentForm;

                // An empty value paired with the translated ignore text is stored under this
                // selector's UID in place of the chosen properties.
                ItemPropertiesDataTransferer.Add(form.UniqueID, "", Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore"));

                var item = ItemPropertiesDataTransferer.Bindings.FirstOrDefault( x => x.Value == myFormUID );
                String formUID = item.Key;

                if (!String.IsNullOrEmpty(formUID))
                {
                    try
                    {
                        var newForm = ConnectionHolder.Application.Forms.Item(formUID);
                        if (newForm != null)
                        {
                            newForm.DataSources.UserDataSources.Item("PrpDesc").ValueEx = ItemPropertiesDataTransferer.GetDescription(formUID);
                            ItemPropertiesFormData.Save(form, newForm.TypeEx, true);
                        }
                    }
                    catch (Exception ex)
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
                    // Freezing stops redraws while several controls change; the finally block
                    // unfreezes even when an item lookup throws and the empty catch swallows the
                    // error.
                    form.Freeze(true);
                    var ignore = form.DataSources.UserDataSources.Item("Ignore").ValueEx;

                    // For example, Ignore "Y" gives false and disables the controls below, while
                    // "" or "N" gives true and enables them.
                    bool enabled = String.IsNullOrEmpty(ignore) || ignore == "N";

                    form.Items.Item("9").Enabled = enabled;
                    form.Items.Item("10").Enabled = enabled;
                    form.Items.Item("7").Enabled = enabled;
                    form.Items.Item("5").Enabled = enabled;
                    ((Matrix) form.Items.Item("5").Specific).Columns.Item("2").Editable = enabled;

                    form.Items.Item("3").Enabled = enabled;
                    form.Items.Item("480000014").Enabled = enabled; //InvertSelection
                    form.Items.Item("4").Enabled = enabled;
                }
                catch
                {
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "3")
            {
                var form = itemEvent.CurrentForm;

                DataTable dataTable = form.DataSources.DataTables.Item("Prps");
                Matrix matrix = ((Matrix) form.Items.Item("5").Specific);
                // Unsaved checks in the grid are pushed to the table first, so the reload at the
                // end does not overwrite them with stale values.
                matrix.FlushToDataSource();

                // Every row is set to "N", which clears all selections.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    dataTable.SetValue("IsChecked", i, "N");
                }

                // The reload shows the changed IsChecked values in the matrix.
                matrix.LoadFromDataSourceEx(false);
            }
            else if (itemEvent.ItemUID == "480000014") //Invert Selection
            {
                var form = itemEvent.CurrentForm;

                DataTable dataTable = form.DataSources.DataTables.Item("Prps");
                Matrix matrix = ((Matrix) form.Items.Item("5").Specific);
                matrix.FlushToDataSource();

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    string val = dataTable.GetValue("IsChecked", i);
                    // Empty and "N" both count as unchecked. For example, "Y" becomes "N", while
                    // "N" or "" becomes "Y".
                    string newVal = String.IsNullOrEmpty(val) || val == "N" ? "Y" : "N";
                    dataTable.SetValue("IsChecked", i, newVal);
                }

                matrix.LoadFromDataSourceEx(false);
            }
            else if (itemEvent.ItemUID == "4")
            {
                var form = itemEvent.CurrentForm;

                DataTable dataTable = form.DataSources.DataTables.Item("Prps");
                Matrix matrix = ((Matrix) form.Items.Item("5").Specific);
                matrix.FlushToDataSource();

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Every row is set to "Y", which selects all properties.
                    dataTable.SetValue("IsChecked", i, "Y");
                }

                matrix.LoadFromDataSourceEx(false);
            }
        }

        /// <summary>
        /// These overrides do nothing, so form load and resize need no handling here.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) { }

        /// <summary>
        /// Only events from the DORBEFEN_ItmPrpSct form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) { return itemEvent.FormTypeEx == "DORBEFEN_ItmPrpSct"; }
    }
}
