/*
 * Tracks filter actions in a form of type 60268 and, when that form closes, updates the form that
 * opened it. OnFormLoadAfter resets two flags, and OnItemPressedBefore sets them from presses of
 * items 2 and 5. OnFormCloseAfter reads the opening form's UID from FormDataHolder under
 * "triggerForm", re-enables an item there, and may toggle its EnableFilt caption. It then clears
 * this window's stored data.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.FilterTableWindow
{
    /// <summary>
    /// The attribute registers this handler for form type 60268, and HandleEvent accepts only that
    /// same type.
    /// </summary>
    [EnableEvent("60268")]
    class FilterTableWindowEventHandler : ApplicationItemEvent
    {
        public FilterTableWindowEventHandler()
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both flags start false each time a form of this type loads, so a previous
                // window's state is not reused.
                FilteringDone = false;
                FilteringConfirmedAndExit = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
           
                return (itemEvent.FormTypeEx == "60268");

        }

        public bool FilteringDone { get; set; }
        public bool FilteringConfirmedAndExit { get; set; }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item 5 resets FilteringDone, so a later OK-mode press of item 2 no longer marks
                // the filter as confirmed.
                if (itemEvent.ItemUID == "2")
                {
                    Form form = itemEvent.CurrentForm;
                    Button bPressed = (form.Items.Item("2").Specific as Button);
                    // Once a filter has been applied, pressing item 2 in OK mode marks it as
                    // confirmed and exiting.
                    if (FilteringDone && form.Mode == BoFormMode.fm_OK_MODE)
                        FilteringConfirmedAndExit = true;
                    // Item 2 counts as applying a filter only in update mode while its caption
                    // reads Filter.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE && bPressed.Caption == "Filter")
                    {
                        FilteringDone = true;
                    }
                }
                else if (itemEvent.ItemUID == "5")
                    FilteringDone = false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The opening form's UID prefix decides which of its items is re-enabled:
                    // morOrdrs or 9.
                    string triggerFormUID = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "triggerForm").ToString();
                    Form trigerForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(triggerFormUID);
                    if (triggerFormUID.StartsWith("DORBEFEN_DocStaChaWiz") || (triggerFormUID.StartsWith("DORBEFEN_MORC")))
                    {
                        trigerForm.Items.Item("morOrdrs").Enabled = true;
                    }
                    else if (triggerFormUID.StartsWith("DORBEFEN_MORSEMRESH"))
                    {
                        trigerForm.Items.Item("9").Enabled = true;
                    }
                    // Unless the filter was confirmed, EnableFilt's caption toggles between
                    // Filtering and Disable filter.
                    if (!FilteringConfirmedAndExit)
                    {
                        Item bItem = trigerForm.Items.Item("EnableFilt");
                        Button btn = bItem.Specific as Button;
                        if (btn.Caption == "Filtering")
                            btn.Caption = "Disable filter";
                        else
                            btn.Caption = "Filtering";
                    }

                    // This runs only if the steps above succeed, because any exception in this
                    // block is caught and discarded.
                    FormDataHolder.Clear(form.UniqueID);
                }
                catch (Exception xEx3)
                {
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
