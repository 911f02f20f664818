/*
 * Handles item events for forms of type "DORBEFEN_ItemPhGrp". It cancels matrix loads while a
 * "Load" counter on the form is positive. When a listed item changes, it pushes the form's values
 * through an item phrase group document and back onto the form. On resize, it refits a rectangle
 * with a resizer built at form load. A shared flag makes the first resize event after construction
 * or load do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using Form = SAPbouiCOM.Form;

using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Starts true so the first resize event after the handler is created does not call the
            // resizer.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }


        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            try
            {
                // Each cancelled load lowers the counter by one, so a value of 2 cancels two loads
                // and lets the third through. If the data source is missing or not numeric, the
                // exception is swallowed and the load goes ahead.
                var load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception e)
            { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            {

                SwitchPanel(ref itemEvent);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only when the value really changed and the item's UID is listed in
            // ItemsToValidate.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var oForm = itemEvent.CurrentForm;

                try
                {
                    // Freezing holds redraws while the form is read and rewritten; the finally
                    // block unfreezes it even when the document throws.
                    oForm.Freeze(true);
                    // The document is created empty, filled from the form, then written back to
                    // the same form.
                    var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPhraseGroup) as IItemPhraseGroup;
                    (document as UIUDOBean).LoadFromForm(oForm);
                    (document as UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception e)
                {
                    // Any failure is shown as a short error on the status bar instead of being
                    // thrown.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defHeight = RectangleResizer.GetDefaultHeight($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                var defWidth = RectangleResizer.GetDefaultWidth($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                if (defHeight == 0 || defWidth == 0)
                {
                    rectangleResizer = new Events.Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new Events.Helpers.RectangleResizer(defHeight, defWidth);
                }

            }
            catch (Exception e)
            {
                rectangleResizer = new Events.Helpers.RectangleResizer(330, 520);
            }
            // Set so the resize event that follows the load is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var oForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(oForm, "oprRect");
            }
            // Cleared on every resize event, so only one event is skipped after each load.
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events for any other form type are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
