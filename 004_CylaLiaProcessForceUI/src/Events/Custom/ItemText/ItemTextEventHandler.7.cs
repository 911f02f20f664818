/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_IText, keeping an item text
 * document and its group code in step with the form. Most edits follow one round trip: create an
 * empty item text document through the factory, load it from the form, change a field, then write
 * it back to the form, with the form frozen meanwhile and errors shown on the status bar. A group
 * can be chosen through choose-from-list CFL_1, cleared by emptying grpCodCmb, or opened as master
 * data through grpCodLnk. A rectangle resizer is built on form load and applied on later resizes,
 * with a shared flag that skips the first resize after initialization.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Menu;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
	[EnableEvent("DORBEFEN_IText")]
	internal class ItemTextEventHandler : ApplicationItemEvent
	{
        /// <summary>
        /// The flag starts set so the first resize event is not acted on. While ItemsToValidate
        /// stays empty, the reload branch in OnValidateAfter never runs.
        /// </summary>
        public ItemTextEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// Bubbling is cancelled in both outcomes, so the link's default action never runs. An
        /// empty group code opens nothing, and a filled one opens the DORBEFEN_40 form for that
        /// code.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IItemText code = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemText);
                ((UIUDOBean)code).LoadFromForm(form);
                if (String.IsNullOrEmpty(code.U_GrpCode)) { SetBubbleEvent(false); return; }
                FormOpener.OpenMasterDataForm("DORBEFEN_40", code.U_GrpCode);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Reads the form from the application's active form rather than from the event.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                int value;
                // The "Load" value works as a countdown: each matrix load is cancelled and the
                // value decremented while it is positive, so 2 suppresses the next two loads. If
                // the data source is missing or its value is not a number, the exception is
                // swallowed and the load goes ahead.
                value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (value > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // SwitchPanel has an empty body, so pressing an item does nothing afterwards.
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed items in ItemsToValidate get the load-and-write-back round trip. Its
            // return skips the group code branch below, and finally still unfreezes the form.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form _Form = itemEvent.CurrentForm;
                try
                {
                    _Form.Freeze(true);
                    IItemText code = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemText) as IItemText;
                    ((UIUDOBean)code).LoadFromForm(_Form);
                    ((UIUDOBean)code).LoadToForm(_Form);
                    return;
                }
                catch (Exception ex) { ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error); return; }
                finally { _Form.Freeze(false); }
            }
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // When grpCodCmb is emptied, both the shown group name and the document's
                // U_GrpCode are cleared, so no stale group stays on the form.
                if (String.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                { 
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                    try
                    {
                        form.Freeze(true);
                        IItemText code = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemText) as IItemText;
                        ((UIUDOBean)code).LoadFromForm(form);
                        code.U_GrpCode = "";
                        ((UIUDOBean)code).LoadToForm(form);
                        return;
                    }
                    catch (Exception ex) { ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error); return; }
                    finally { form.Freeze(false); }
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight;
                int defaultWidth;
                // The default size is read from the form XML under the current directory. If
                // either dimension comes back as 0, or reading throws, it falls back to 330 by
                // 520.
                defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Set again so the resize that follows loading is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the after phase of a resize that is not the first one after initialization
            // moves "Rect". The flag is cleared on every call, so exactly one resize is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                SAPbouiCOM.Form form;
                form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "Rect");
            }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            // A cancelled choice has no selection, so this returns before the form is frozen.
            if (chooseFromListEvent.SelectedObjects == null)
                return;
            Form form = itemEvent.CurrentForm;
            form.Freeze(true);
            try
            {
                if (chooseFromListEvent.ChooseFromListUID == "CFL_1")
                {
                    IItemText code = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText);
                    ((UIUDOBean)code).LoadFromForm(form);
                    // Only the first selected row is used: its Code goes into U_GrpCode and its
                    // U_GrpName into GroupName.
                    code.U_GrpCode = (string)chooseFromListEvent.SelectedObjects.GetValue("Code", 0);
                    ((UIUDOBean)code).LoadToForm(form);
                    form.DataSources.UserDataSources.Item("GroupName").ValueEx = (string)chooseFromListEvent.SelectedObjects.GetValue("U_GrpName", 0);
                    // Going from OK mode to update mode makes the user save the new group. Other
                    // lists just freeze and unfreeze the form.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        void SwitchPanel(ref PItemEvent itemEvent) 
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the shown group name on status change, and ignores the error if the data
                // source is missing.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch (Exception) { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler only acts on forms of type DORBEFEN_IText.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
