/*
 * Tracks, across button presses on filter window 60268, whether a filter was applied and then
 * confirmed, using two flags that are reset on every load. On close, it looks up the form that
 * opened the window through the key "triggerForm" in FormDataHolder. It re-enables a control on
 * that form, chosen by the form's UID prefix. Unless the filter was confirmed, it also flips the
 * caption of that form's EnableFilt button, then clears the stored data.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using Item = SAPbouiCOM.Item;
namespace CylaLia.ProcessForce.UI.Events.SAP.FilterTableWindow
{
    [EnableEvent("60268")]
    internal class FilterTableWindowEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flags live on the handler, so they are reset here to keep a previous window's state
        /// from leaking into this one.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            FilteringDone = false;
            FilteringConfirmedAndExit = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "60268";
        }

        /// <summary>
        /// Set when item 2 is pressed in update mode while its caption reads "Filter". Cleared by
        /// item 5 or by a new load.
        /// </summary>
        public bool FilteringDone { get; set; }

        /// <summary>
        /// Set when item 2 is pressed in OK mode after a filter was done. On close it decides
        /// whether the trigger form's button caption is toggled.
        /// </summary>
        public bool FilteringConfirmedAndExit { get; set; }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "2")
            {
                var form = itemEvent.CurrentForm;
                var item = form.Items.Item("2").Specific as Button;
                // The OK-mode check comes before the flag is set, so one press never sets both
                // flags. For example, a press in update mode followed by a press in OK mode gives
                // FilteringDone first and FilteringConfirmedAndExit second.
                if (FilteringDone && form.Mode == BoFormMode.fm_OK_MODE)
                {
                    FilteringConfirmedAndExit = true;
                }

                if (form.Mode == BoFormMode.fm_UPDATE_MODE
                    && item.Caption == "Filter")
                {
                    FilteringDone = true;
                }
            }
            else if (itemEvent.ItemUID == "5")
            {
                FilteringDone = false;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // Any failure from here on, such as a missing holder entry or trigger form, lands
                // in the empty catch, and then Clear is not reached.
                string triggerFormName = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "triggerForm").ToString();

                var triggerForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(triggerFormName);
                // A prefix that matches neither branch re-enables nothing.
                if (triggerFormName.StartsWith("DORBEFEN_DocStaChaWiz")
                    || triggerFormName.StartsWith("DORBEFEN_MORC"))
                {
                    triggerForm.Items.Item("morOrdrs").Enabled = true;
                }
                else if (triggerFormName.StartsWith("DORBEFEN_MORSEMRESH"))
                {
                    triggerForm.Items.Item("9").Enabled = true;
                }
                if (!FilteringConfirmedAndExit)
                {
                    var item = triggerForm.Items.Item("EnableFilt");

                    var btn = item.Specific as Button;
                    // Any caption other than "Filtering", including "Disable filter", becomes
                    // "Filtering".
                    if (btn.Caption == "Filtering")
                    {
                        btn.Caption = "Disable filter";
                    }
                    else
                    {
                        btn.Caption = "Filtering";
                    }
                }

                FormDataHolder.Clear(form.UniqueID);
            }
            catch (Exception)
            {
            }
        }
    }
}
