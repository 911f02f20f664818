/*
 * Handles item events for the form type "DORBEFEN_ItemTxtGrp" in the SAP Business One UI. A "Load"
 * counter in the form's user data sources lets matrix loads be cancelled. Changes to listed items
 * trigger a document round trip through the form. On form load, sizes are read from the form XML
 * to build the resizer. A flag then skips the first resize that follows.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reads the active form rather than looking up FormUID.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                int loadNumber = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                // The counter cancels that many upcoming loads: with "Load" = 2, the next two
                // loads are cancelled and the counter ends at 0.
                if (loadNumber > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadNumber - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The constructor starts ItemsToValidate empty, so only item UIDs added to it later
            // take this path.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing hides the redraw during the round trip; the finally block unfreezes
                    // even when loading fails.
                    form.Freeze(true);
                    API.Documents.ItemTextGroup.IItemTextGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otItemTextGroup) as API.Documents.ItemTextGroup.IItemTextGroup;
                    (document as API.Core.UIUDOBean).LoadFromForm(form);
                    (document as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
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
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                // A zero for either dimension, or any exception while reading, falls back to 330
                // by 520.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Makes the next resize event skip resizing.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form oForm = itemEvent.CurrentForm;
                string[] widthRelativeControls = { };
                rectangleResizer.Resize(oForm, widthRelativeControls);
            }
            // Cleared on every call, so only one resize is skipped.
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the one form type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }

        public ItemTextGroupEventHandler()
        {
            isFormResizedForInitialization = true;

            this.ItemsToValidate = new List<string>();
        }
    }
}
