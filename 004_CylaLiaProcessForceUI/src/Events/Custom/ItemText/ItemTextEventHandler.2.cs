/*
 * Handles SAP Business One UI events for the item-text form and keeps its group code in step with
 * the "GroupName" user data source. Edits reach the form through an item-text document: the
 * document is filled from the form with LoadFromForm, changed, then written back with LoadToForm.
 * The form is frozen during each such round trip and unfrozen in a finally block. Resizing shares
 * two fields, rectangleResizer and isFormResizedForInitialization: OnFormLoadAfter sets both, and
 * OnFormResizeAfter reads both. A counter in the "Load" data source can suppress matrix loads.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{

    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {

        public ItemTextEventHandler()
        {
            // Set here and again on form load so that the next OnFormResizeAfter call skips
            // rescaling; that method clears the flag on every call.
            isFormResizedForInitialization = true;
            // Changed items listed here trigger the document round trip in OnValidateAfter; the
            // list starts empty.
            ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                var oForm = itemEvent.CurrentForm;
                IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.I_ItemText);
                (itemText as UIUDOBean).LoadFromForm(oForm);
                // With no group code, the press is cancelled and no form is opened.
                if (string.IsNullOrEmpty(itemText.U_GrpCode))
                {
                    SetBubbleEvent(false);
                    return;
                }
                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);

                // Cancelling the bubble here, as in the empty-code path, stops any further
                // handling of the link press.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reads the active form, not itemEvent.CurrentForm.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // "Load" counts the matrix loads still to be blocked, and each blocked load lowers
                // it by one. For example, "2" blocks the next two loads, and at "0" loads go
                // through. If the data source is missing or not numeric, the exception is
                // swallowed and the load proceeds.
                int value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (value > 0)
                {
                    SetBubbleEvent(false);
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

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Rebuilds the document from the form and writes it straight back. Any exception is
            // shown on the status bar instead of being thrown.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.I_ItemText) as IItemText;
                    (itemText as UIUDOBean).LoadFromForm(oForm);
                    (itemText as UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "grpCodCmb")
            {
                var oForm = itemEvent.CurrentForm;

                string code = ((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value;

                // Only an emptied value is handled here. A non-empty code is written through the
                // choose-from-list handler.
                if (string.IsNullOrEmpty(code))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                    try
                    {
                        oForm.Freeze(true);
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.I_ItemText) as IItemText;
                        (itemText as UIUDOBean).LoadFromForm(oForm);
                        // Clears the code on the document so that writing the document back also
                        // clears it on the form, matching the emptied GroupName.
                        itemText.U_GrpCode = "";
                        (itemText as UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Default size is read from the form XML under the working directory. If either
                // dimension is 0, or reading throws, the fallback is height 330 and width 520.
                var DefaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                var DefaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                if (DefaultHeight == 0 || DefaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(DefaultHeight, DefaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Makes the resize that follows loading keep the form's initial layout.
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Rescales only on the after-action event, and never on the first resize after load or
            // construction.
            if (!(itemEvent.BeforeAction || isFormResizedForInitialization))
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "Rect");
            }
            isFormResizedForInitialization = false;
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var CFL_Event = (ChooseFromListEvent)itemEvent.CFL_Event;
            // A null selection, such as a cancelled list, returns before the form is frozen.
            if (CFL_Event.SelectedObjects == null) return;
            var form = itemEvent.CurrentForm;
            form.Freeze(true);
            try
            {
                if (CFL_Event.ChooseFromListUID == "CFL_1")
                {
                    IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.I_ItemText);
                    (itemText as UIUDOBean).LoadFromForm(form);
                    // Takes only the first selected row, index 0, for both Code and U_GrpName.
                    itemText.U_GrpCode = CFL_Event.SelectedObjects.GetValue("Code", 0);
                    (itemText as UIUDOBean).LoadToForm(form);
                    form.DataSources.UserDataSources.Item("GroupName").ValueEx = CFL_Event.SelectedObjects.GetValue("U_GrpName", 0);
                    // Only OK mode is switched to update mode, so the changed group can be saved.
                    // Other modes, such as add or find, are left as they are.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                }
            }
            finally
            {
                form.Freeze(false);
            }
        }



        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the shown group name on each status change. Errors, such as a missing
                // data source, are ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch
            {

            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_IText are handled, matching the EnableEvent registration.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
