/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_ItemTxtGrp", the only type
 * HandleEvent accepts. Matrix loads are cancelled while the form's "Load" user data source holds a
 * positive count. A changed field listed in ItemsToValidate makes the form's contents pass through
 * an item text group document and back. On form load, a RectangleResizer is sized from the form
 * XML's defaults. That resizer is applied on later resizes, and the isFormResizedForInitialization
 * flag skips the first resize event.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.BaseForms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starts true so the first resize after construction is not applied.
            this.isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // A missing or non-numeric "Load" value throws, and the empty catch lets the load
                // go ahead unchanged.
                var value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (value > 0)
                {
                    // Each suppressed load uses up one count. With "2", two loads are cancelled
                    // ("2" to "1", then "1" to "0"), and the third goes through.
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
                }
            }
            catch
            {
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only fields whose value actually changed and whose UID is registered in
            // ItemsToValidate trigger the document round-trip.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing hides intermediate repaints, and the finally block always
                    // unfreezes, even after an error.
                    form.Freeze(true);
                    // A new empty document reads the form's values and then writes its own state
                    // back to the same form.
                    var itg = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OITG) as CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup;
                    (itg as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (itg as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Errors go to the status bar instead of propagating out of the event.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int num = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                int num2 = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                // A zero height or width from the XML, or any exception while reading it, falls
                // back to 330 by 520.
                if (num == 0 || num2 == 0)
                    this.rectangleResizer = new RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new RectangleResizer(num, num2);

            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }
            // Re-arms the flag so the resize that follows loading is skipped.
            this.isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Applies only to after-action events once the initialization resize has passed. The
            // flag is cleared regardless, so every later resize is handled.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, new string[0]);
            }
            this.isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
