/*
 * Handles the SAPbouiCOM events for forms of type "DORBEFEN_IText": a link button opens the
 * selected group's master data form, a choose-from-list fills the group code and name, and
 * validation rebuilds an item text document from the form and writes it back. Each document change
 * goes through the same path: create an empty IItemText, fill it from the form with LoadFromForm,
 * change it, then push it back with LoadToForm. Two pieces of state are shared across events:
 * rectangleResizer, which OnFormLoadAfter must create before OnFormResizeAfter uses it, and
 * isFormResizedForInitialization, which makes the first resize after construction or load be
 * skipped. Matrix loads are suppressed while the form's "Load" counter is above zero.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.ItemText;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent(SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED)]
    [EnableEvent(SAPbouiCOM.BoEventTypes.et_MATRIX_LOAD)]
    [EnableEvent(SAPbouiCOM.BoEventTypes.et_VALIDATE)]
    [EnableEvent(SAPbouiCOM.BoEventTypes.et_FORM_LOAD)]
    [EnableEvent(SAPbouiCOM.BoEventTypes.et_FORM_RESIZE)]
    [EnableEvent(SAPbouiCOM.BoEventTypes.et_CHOOSE_FROM_LIST)]
    [EnableEvent(SAPbouiCOM.BoEventTypes.et_FORM_CLOSE)]
    [EnableEvent(SAPbouiCOM.BoEventTypes.et_FORM_STATUS_CHANGE)]
    [FormAttribute("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starting true means OnFormResizeAfter ignores the first resize event it receives.
            isFormResizedForInitialization = true;
            // Holds item UIDs whose changed value triggers the form round trip in OnValidateAfter.
            // It starts empty here, so nothing matches until entries are added.
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// Intercepts the group code link button and opens the group master data form instead of
        /// letting the default link action run.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form tempForm;

            if (itemEvent.ItemUID == "grpCodLnk")
            {
                tempForm = itemEvent.CurrentForm;

                // The document is created empty and then filled from the form, so U_GrpCode holds
                // what the user currently sees.
                IItemText itemTextDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OITE) as IItemText;
                if (itemTextDoc != null)
                    (itemTextDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                // With no group code there is nothing to open, but the press is still cancelled.
                if (String.IsNullOrEmpty(itemTextDoc.U_GrpCode))
                {
                    SetBubbleEvent(false);
                    return;
                }
                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_40", itemTextDoc.U_GrpCode);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Treats the "Load" user data source as a countdown of matrix loads to cancel. For
        /// example, "2" cancels this load and stores "1", the next load cancels and stores "0", and
        /// the third load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reads the application's active form rather than the event's form.
            SAPbouiCOM.Form tempForm = ConnectionHolder.Application.Forms.ActiveForm;

            // Any failure, such as a missing data source or a non-numeric value, is swallowed and
            // the load goes ahead.
            try
            {

                int load = Convert.ToInt32(tempForm.DataSources.UserDataSources.Item("Load").Value);

                if (load > 0)
                {
                    SetBubbleEvent(false);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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
            SAPbouiCOM.Form tempForm;

            // Reloading the document from the form and writing it straight back lets the
            // document's own logic recompute or reformat the values the form shows.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                tempForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing suspends redraw during the round trip. The finally block unfreezes
                    // even when an error has been reported to the status bar.
                    tempForm.Freeze(true);

                    IItemText itemTextDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OITE) as IItemText;
                    if (itemTextDoc != null)
                        (itemTextDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                    if (itemTextDoc != null)
                        (itemTextDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);

                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    tempForm.Freeze(false);
                }


            }
            else if (itemEvent.ItemUID == "grpCodCmb")
            {
                tempForm = itemEvent.CurrentForm;
                if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";

                    try
                    {
                        tempForm.Freeze(true);

                        IItemText itemText = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OITE) as IItemText;
                        if (itemText != null)
                            (itemText as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                        itemText.U_GrpCode = "";
                        if (itemText != null)
                            (itemText as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);

                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        tempForm.Freeze(false);
                    }
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reads the form's default height and width from its XML definition under the
                // working directory. A zero in either dimension, or any read error, falls back to
                // 330 by 520.
                int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");


                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception )
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            // Resetting the flag here means the resize event that follows loading does not trigger
            // a layout pass.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events past the initial one resize the "Rect" item. The flag is
            // cleared on every call, so just one event is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                SAPbouiCOM.Form tempForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(tempForm, "Rect");
            }

            isFormResizedForInitialization = false;
        }

        /// <summary>
        /// Applies a group picked from "CFL_1": its code goes into the document and its name into
        /// the GroupName data source.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;

            // SelectedObjects is null when the list is closed without choosing anything.
            if (cflEvent.SelectedObjects == null)
                return;

            SAPbouiCOM.Form tempForm = itemEvent.CurrentForm;
            tempForm.Freeze(true);


            try
            {
                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFL_1":
                        IItemText itemTextDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OITE) as IItemText;
                        if (itemTextDoc != null)
                            (itemTextDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                        // Only the first selected row (index 0) is used, even if several were
                        // chosen.
                        itemTextDoc.U_GrpCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                        if (itemTextDoc != null)
                            (itemTextDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);

                        tempForm.DataSources.UserDataSources.Item("GroupName").ValueEx = cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        // Moving from OK to Update mode marks the form as changed so the new group
                        // can be saved.
                        if (tempForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            tempForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        break;
                }
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Clears the displayed group name whenever the form status changes. Errors, such as the
        /// data source not existing, are ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The base class presumably consults this to decide which events reach the handler's
        /// callbacks.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the "DORBEFEN_IText" form type reach this handler.
            return (itemEvent.FormTypeEx == "DORBEFEN_IText");
        }

        public override void OnEveryEvent(string FormUID,ref PItemEvent itemEvent)
        {

        }
    }
}
