/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_IText" and keeps an item-text
 * document's group code in step with the form. Several handlers use the same round trip: create an
 * empty IItemText through UdoFactoryClass, fill it from the form with LoadFromForm, optionally
 * change U_GrpCode, and write it back with LoadToForm while the form is frozen. A "GroupName" user
 * data source shows the group's name next to its code. The form-load and resize handlers share
 * rectangleResizer and isFormResizedForInitialization, so a resize can only use the resizer after
 * the load handler has set it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    internal class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starting true makes the first resize after construction skip resizing.
            this.isFormResizedForInitialization = true;
            // The list starts empty, so the reload branch in OnValidateAfter runs only for item
            // IDs placed in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Bubbling is cancelled on both paths, so the form's default link handling never runs.
            // An empty group code opens nothing, and a set one opens the "DORBEFEN_40" master data
            // form.
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                var form = itemEvent.CurrentForm;
                IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CTItemText);

                (doc as UIUDOBean).LoadFromForm(form);
                if (string.IsNullOrEmpty(doc.U_GrpCode))
                {
                    SetBubbleEvent(false);
                    return;
                }
                FormOpener.OpenMasterDataForm("DORBEFEN_40", doc.U_GrpCode, false);
                SetBubbleEvent(false);

            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // "Load" works as a countdown: while it is above zero, each matrix load is
                // cancelled and the value drops by one. A value of 2 blocks the next two loads. A
                // missing data source or a non-numeric value is swallowed, and the load goes
                // ahead.
                int Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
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
            // A changed item in ItemsToValidate makes the document read its values from the form
            // and write them back, so values the document derives appear on the form.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing during the round trip. The finally
                    // block unfreezes it even when an error is shown in the status bar.
                    form.Freeze(true);
                    IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CTItemText) as IItemText;
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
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
            else if (itemEvent.ItemUID == "grpCodCmb")
            {
                var form = itemEvent.CurrentForm;
                // Clearing the group code field also clears GroupName and U_GrpCode, so no name
                // stays behind for a code that is gone.
                if (string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.EditText).Value))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                    try
                    {
                        form.Freeze(true);
                        IItemText doc =
                               UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CTItemText) as
                                   IItemText;
                        (doc as UIUDOBean).LoadFromForm(form);
                        doc.U_GrpCode = "";
                        (doc as UIUDOBean).LoadToForm(form);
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
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default height and width are read from the form XML under the current
                // working directory. A zero result or any exception falls back to a height of 330
                // and a width of 520.
                int height = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                int width = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                if (height == 0 || width == 0)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }
            // The resize event that follows the load is skipped, so the freshly loaded layout is
            // not stretched.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resize events reach the resizer, and never the first one after
            // load.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "Rect");
            }
            // The flag is cleared on every call, so a before-action event also uses up the
            // one-time skip.
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent CFL = itemEvent.CFL_Event;
            // SelectedObjects is null when nothing was picked, and the form is then left
            // untouched.
            if (CFL.SelectedObjects != null)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                form.Freeze(true);
                try
                {
                    if (CFL.ChooseFromListUID == "CFL_1")
                    {
                        IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CTItemText);
                        (doc as UIUDOBean).LoadFromForm(form);
                        // Only the first selected row, index 0, is used for both Code and
                        // U_GrpName.
                        doc.U_GrpCode = CFL.SelectedObjects.GetValue("Code", 0);
                        (doc as UIUDOBean).LoadToForm(form);
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = CFL.SelectedObjects.GetValue("U_GrpName", 0);
                        // Switching from OK to update mode lets the user save the changed group.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // The displayed group name is cleared on each status change. Errors are ignored,
                // for example when the form has no "GroupName" source.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch (Exception)
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of this type are handled.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
