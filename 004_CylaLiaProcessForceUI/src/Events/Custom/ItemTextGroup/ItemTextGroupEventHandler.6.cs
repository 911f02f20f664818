/*
 * Handles events for forms of type "DORBEFEN_ItemTxtGrp", which HandleEvent checks before any
 * other handler runs. A "Load" counter in the form's user data sources cancels a set number of
 * matrix loads. Edits to listed items are pushed through an item text group document and written
 * back to the form. A default size is read when the form loads, and later resizes use it, except
 * the first resize after the form loads or the handler is created.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;

using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starting true makes the first resize event after construction be skipped.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // If "Load" is 2, the next two matrix loads are cancelled as it goes 2, 1, 0. A
                // missing or non-numeric value ends in the catch, and the load proceeds.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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
            // Acts only when the value really changed and the item's UID is in ItemsToValidate.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the form is read and rewritten, and the finally
                    // block unfreezes it even after an error.
                    form.Freeze(true);
                    // The empty document is filled from the form and then written back, so the
                    // form shows the values as the document holds them.
                    IItemTextGroup txtGrpDoc = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfm_ItemTextGroup) as IItemTextGroup;

                    (txtGrpDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (txtGrpDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex1)
                {
                    // Errors go to the status bar as a short message and are not thrown.
                    ConnectionHolder.Application.StatusBar.SetText(ex1.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                // Height and width come from the form's XML under the current directory. If either
                // is 0, or reading throws, 330 by 520 is used.
                int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                if (height == 0 || width == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Set again so the resize event that follows loading leaves the form alone.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize. Because the flag is then cleared, every resize
            // after the first skipped one applies the stored size.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form);
            }
            isFormResizedForInitialization = false;
        }
        void SwitchPanel(ref PItemEvent itemEvent)
        {

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
