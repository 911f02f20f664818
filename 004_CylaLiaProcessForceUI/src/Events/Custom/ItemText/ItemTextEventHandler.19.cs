/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_IText, where an item text record
 * refers to a group by code. Most handlers follow one cycle: create an IItemText through
 * UdoFactoryClass, read its fields from the form with LoadFromForm, change a field, and write it
 * back with LoadToForm, all inside Form.Freeze so the form is not redrawn midway. The group code
 * is set from choose-from-list CFL_1 or cleared when grpCodCmb is emptied, and the GroupName user
 * data source is kept in step. Form load builds a RectangleResizer that later resize events apply
 * to the "Rect" item, with isFormResizedForInitialization letting the first resize event pass
 * without resizing.
 */
using CylaLia.Core.AddOn;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Site;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// The attribute is given the same form type that HandleEvent matches.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starts true so the first resize event after construction only clears the flag.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter reloads the form only for item IDs held in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                var form = itemEvent.CurrentForm;
                IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIT);
                (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                // With no group code there is nothing to open, so only the bubble flag is set to
                // false.
                if (string.IsNullOrEmpty(itemText.U_GrpCode))
                {
                    SetBubbleEvent(false);
                    return;
                }
                // Opens the DORBEFEN_40 master data form for the group code read from the form.
                FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reads the active form, not the form carried by itemEvent.
            Form frmDFe = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // "Load" holds a countdown: while it is above zero each matrix load is refused and
                // the count drops by one, so 2 refuses two loads and then lets the third through.
                // A missing data source or a non-numeric value throws, and the empty catch then
                // lets the load go ahead.
                int loadCnt = Convert.ToInt32(frmDFe.DataSources.UserDataSources.Item("Load").Value);
                if (loadCnt > 0)
                {
                    SetBubbleEvent(false);
                    frmDFe.DataSources.UserDataSources.Item("Load").Value = (loadCnt - 1).ToString();
                }
            }
            catch { }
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
            // Reloads the form from its own values after a watched item changes, then returns so
            // the grpCodCmb check below is skipped.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIT) as IItemText;
                    (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                    (itemText as API.Core.UIUDOBean).LoadToForm(form);
                    return;
                }
                catch (Exception ex)
                {
                    // Errors are only shown on the status bar; the finally block still unfreezes
                    // the form.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                var form = itemEvent.CurrentForm;
                // An emptied field clears both the shown group name and the U_GrpCode stored on
                // the form.
                if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                    try
                    {
                        form.Freeze(true);
                        var itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIT) as IItemText;
                        (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                        itemText.U_GrpCode = "";
                        (itemText as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var xml = "";
                // The form XML path is built from the process's current directory.
                xml = System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml";
                int height = RectangleResizer.GetDefaultHeight(xml, "DORBEFEN_IText_");
                int width = RectangleResizer.GetDefaultWidth(xml, "DORBEFEN_IText_");
                // A zero height or width read from the XML, or any exception while reading it,
                // falls back to 330 by 520.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Example: after form load the flag is true, so the first resize only sets it false,
            // and each later after-action resize calls Resize on "Rect".
            if ((!(itemEvent.BeforeAction)) && isFormResizedForInitialization == false)
            {
                var oForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(oForm, "Rect");
            }

            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            // A cancelled choose-from-list returns no selected objects, so the form is left
            // unchanged.
            if (oCFLEvento.SelectedObjects == null)
            {
                return;
            }
            Form oForm = itemEvent.CurrentForm;

            oForm.Freeze(true);
            try
            {
                var sCFL_ID = oCFLEvento.ChooseFromListUID;
                if (sCFL_ID == "CFL_1")
                {
                    IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIT);
                    (itemText as API.Core.UIUDOBean).LoadFromForm(oForm);
                    // Only the first selected row (index 0) is used, for both Code and U_GrpName.
                    itemText.U_GrpCode = oCFLEvento.SelectedObjects.GetValue("Code", 0);
                    (itemText as API.Core.UIUDOBean).LoadToForm(oForm);
                    oForm.DataSources.UserDataSources.Item("GroupName").ValueEx = oCFLEvento.SelectedObjects.GetValue("U_GrpName", 0);
                    // Moving from OK to update mode marks the form as changed, so the new group
                    // code can be saved.
                    if (oForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the shown group name when the form status changes; the exception is
                // ignored if the data source is missing.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch (Exception)
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_IText reach the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
