/*
 * Handles UI events for forms of type "DORBEFEN_ItemPhGrp": it throttles matrix loads with a
 * countdown kept on the form, reloads the form through an item phrase group document when a listed
 * item changes, and keeps the "oprRect" rectangle sized on resize. On form load it builds a
 * rectangle resizer from default sizes read from the form XML and sets a flag that makes the next
 * resize skip resizing.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PCylaLia = CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Starts true so a resize arriving before any form load does not use the resizer,
            // which is not yet built.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter reloads the form only for item UIDs added to this
            // list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PCylaLia.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // "Load" works as a countdown: while it is positive, each matrix load clears the
                // bubble flag and lowers it by one, so a value of 2 affects the next two loads. A
                // missing source or non-numeric value is swallowed and leaves the event alone.
                var load = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch { }
        }


        public override void OnItemPressedAfter(string FormUID, ref PCylaLia.PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PCylaLia.PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var oForm = itemEvent.CurrentForm;
                try {
                    // The form stays frozen during the reload, and the finally block unfreezes it
                    // even when the reload fails.
                    oForm.Freeze(true);

                    // A new empty document reads the form's current values and then writes them
                    // back, so the form shows the document's view of the data. Any failure is
                    // reported on the status bar.
                    var ip = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;

                    (ip as API.Core.UIUDOBean).LoadFromForm(oForm);
                    (ip as  API.Core.UIUDOBean).LoadToForm(oForm);
                }
                catch (System.Exception ex) {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally { oForm.Freeze(false); }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PCylaLia.PItemEvent itemEvent)
        {
            try
            {
                var rectangleHeight = RectangleResizer.GetDefaultHeight($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_"); //Default values from xml
                var rectangleWidth = RectangleResizer.GetDefaultWidth($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_"); //Default values from xml

                // A zero height or width, or an exception while reading the XML, falls back to a
                // 330 by 520 resizer.
                if (rectangleHeight == 0 || rectangleWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(rectangleHeight, rectangleWidth);
            }
            catch (System.Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            // The resize that follows the form load then leaves the rectangle at its XML size.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PCylaLia.PItemEvent itemEvent)
        {
            // Only the after-action pass resizes "oprRect", but the flag is cleared on every call,
            // including a before-action pass.
            if (!itemEvent.BeforeAction)
            {
                if (!isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "oprRect");
                }
            }

            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PCylaLia.PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PCylaLia.PItemEvent itemEvent)
        {
            // Events from other form types are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PCylaLia.PItemEvent itemEvent)
        {
        }
    }
}
