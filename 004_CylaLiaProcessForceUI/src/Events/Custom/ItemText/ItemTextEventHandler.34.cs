/*
 * Handles UI events for forms of type DORBEFEN_IText, whose data is moved through an IItemText
 * bean: each handler that edits data loads the bean from the form, changes it and writes it back
 * with LoadToForm. The user data sources "Load" and "GroupName" are form state that these handlers
 * read and clear. OnFormLoadAfter builds rectangleResizer, which OnFormResizeAfter later uses. The
 * isFormResizedForInitialization flag makes the first resize event after construction or load do
 * no resizing. ItemsToValidate starts empty here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Set to true so that the first resize event does not resize; OnFormResizeAfter clears
            // the flag after that event.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Pressing grpCodLnk opens master data form DORBEFEN_40 for the group code read from
            // the form; both paths stop the event from bubbling, so an empty code only cancels the
            // press.
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                var oForm = itemEvent.CurrentForm;
                IItemText oUDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctItemTextBean) as IItemText;
                (oUDOBean as UIUDOBean).LoadFromForm(oForm);
                if (string.IsNullOrEmpty(oUDOBean.U_GrpCode))
                {
                    SetBubbleEvent(false);
                    return;
                }
                FormOpener.OpenMasterDataForm("DORBEFEN_40", oUDOBean.U_GrpCode, false);
                SetBubbleEvent(false);
            }

        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // "Load" acts as a countdown of matrix loads to suppress: with a value of 2, the
                // first two loads are cancelled as it drops 2→1→0, and the third load goes ahead.
                // A value that cannot be converted throws, the catch swallows it, and the load
                // proceeds.
                var loadAmount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadAmount > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadAmount - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);

        }
        public override void OnValidateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only listed, changed items are round-tripped through the bean; the return keeps the
            // grpCodCmb branch from also running for the same event.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    // Freeze stops redraw during the round trip, and finally unfreezes even when
                    // the bean throws, whose message goes to the status bar.
                    oForm.Freeze(true);
                    IItemText oUDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctItemTextBean) as IItemText;
                    (oUDOBean as UIUDOBean).LoadFromForm(oForm);
                    (oUDOBean as UIUDOBean).LoadToForm(oForm);

                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short,
                                                                    SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    oForm.Freeze(false);
                }
                return;
            }
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                var oForm = itemEvent.CurrentForm;

                // When grpCodCmb has been emptied, the shown group name and the bean's group code
                // are both cleared so the two stay consistent.
                if (string.IsNullOrEmpty(((SAPbouiCOM.EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                    try
                    {
                        oForm.Freeze(true);
                        IItemText oUDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctItemTextBean) as IItemText;
                        (oUDOBean as UIUDOBean).LoadFromForm(oForm);
                        oUDOBean.U_GrpCode = "";
                        (oUDOBean as UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short,
                                                                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                // The default size comes from the form XML under the current directory; if either
                // dimension reads as 0 or reading throws, 330 (height) by 520 (width) is used
                // instead.
                var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory +
                                 "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory +
                                 "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                if (height == 0 || width==0)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
            }
            catch (Exception) { rectangleResizer = new Helpers.RectangleResizer(330, 520); }
            // Makes the resize event that follows the load skip resizing, because the resizer has
            // only just been created.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // The flag is reset after every resize event, so only the first event after
            // construction or load is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var oForm = itemEvent.CurrentForm;
                // Only the item named "Rect" is resized, using the default dimensions captured at
                // load.
                rectangleResizer.Resize(oForm, new[] { "Rect" });
            }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // Returns before freezing when nothing was selected, so there is nothing to unfreeze.
            if (cflEvent.SelectedObjects == null)
                return;
            var oForm = itemEvent.CurrentForm;
            oForm.Freeze(true);
            try
            {
                var cflID = cflEvent.ChooseFromListUID;
               
                if (cflID == "CFL_1")
                {
                    IItemText oUDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctItemTextBean) as IItemText;
                    (oUDOBean as UIUDOBean).LoadFromForm(oForm);
                    // Takes the code and the name from the first selected row only (index 0).
                    oUDOBean.U_GrpCode = (string)cflEvent.SelectedObjects.GetValue("Code", 0);
                    (oUDOBean as UIUDOBean).LoadToForm(oForm);

                    oForm.DataSources.UserDataSources.Item("GroupName").ValueEx = (string)cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                    // Moving the form from OK mode to update mode marks the form as changed, so
                    // the new group code can be saved.
                    if ( oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE )
                        oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    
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
            // Clears the shown group name on any status change; a missing data source is ignored.
            try { menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = ""; }
            catch (Exception) { }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_IText are handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }


        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }


    }
}
