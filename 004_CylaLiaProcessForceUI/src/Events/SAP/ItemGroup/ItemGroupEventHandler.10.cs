/*
 * Switches the form to pane level 3 when an after-event arrives for the item "DORBEFEN_Tab". The
 * six after-event overrides all pass their event to one shared helper, so every event type gets
 * the same check.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                // The match is exact and case-sensitive, and events for any other item leave the
                // current pane unchanged.
                if (itemEvent.ItemUID == "DORBEFEN_Tab")
                {
                    itemEvent.CurrentForm.PaneLevel = 3;
                }
            }
            catch (Exception exception)
            {
                // A failure is shown as a long-lived error on the status bar instead of being
                // thrown back to the caller.
                application.StatusBar.SetText(exception.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        /// <summary>
        /// Data events run the same check and only switch panes if they carry the tab's UID.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
    }
}
