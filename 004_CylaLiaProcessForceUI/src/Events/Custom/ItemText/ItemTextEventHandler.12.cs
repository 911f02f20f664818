/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_IText", which edit an item text
 * record that has a group code. HandleEvent limits the handler to that form type. Group code
 * changes go through one pattern: an IItemText bean is loaded from the form, changed, and written
 * back. The group name is shown separately in the "GroupName" user data source. Resizing uses the
 * shared rectangleResizer, built on form load, and the isFormResizedForInitialization flag, which
 * lets the first resize event after a load pass without resizing.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// The same string HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event is skipped. With ItemsToValidate empty,
        /// the first branch of OnValidateAfter cannot match.
        /// </summary>
        public ItemTextEventHandler() : base()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>() { };
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The group link button reads the group code from the form and opens the "DORBEFEN_40"
            // master data form for it. Bubbling is cancelled on both paths, so the default press
            // handling never runs for this button.
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                Form form = itemEvent.CurrentForm;
                IItemText codeGroup = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.dorbefen_tItemTxt);
                (codeGroup as UIUDOBean).LoadFromForm(form);
                if (string.IsNullOrEmpty(codeGroup.U_GrpCode))
                {
                    // With no group code there is nothing to open, so the press is only swallowed.
                    SetBubbleEvent(false);
                    return;
                }
                FormOpener.OpenMasterDataForm("DORBEFEN_40", codeGroup.U_GrpCode, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This uses the active form rather than looking up FormUID.
            SAPbouiCOM.Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // "Load" acts as a countdown of matrix loads to suppress. For example, "2" cancels
                // the next two loads, and the third goes through once the value reaches 0. A
                // missing data source or a non-numeric value throws, which the empty catch
                // swallows, so the load proceeds.
                var load = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    currentForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            { }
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
            // A round trip from the form to the bean and back re-applies the bean's values to the
            // form. Freezing avoids redraws, and the finally block unfreezes even when the round
            // trip fails.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IItemText codeGroup = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.dorbefen_tItemTxt) as IItemText;
                    (codeGroup as UIUDOBean).LoadFromForm(form);
                    (codeGroup as UIUDOBean).LoadToForm(form);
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
                Form form = itemEvent.CurrentForm;

                // When the group field is emptied, both the displayed name and the bean's
                // U_GrpCode are cleared, so the shown name and the stored code stay consistent.
                if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                    try
                    {
                        form.Freeze(true);
                        IItemText codeGroup = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.dorbefen_tItemTxt) as IItemText;
                        (codeGroup as UIUDOBean).LoadFromForm(form);
                        codeGroup.U_GrpCode = "";
                        (codeGroup as UIUDOBean).LoadToForm(form);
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
                // The default size is read from the form's XML file under the current directory.
                // Both values are read the same way, so either can fail.
                var height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                var width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                // A zero height or width, or any exception, falls back to a fixed 330 by 520 size.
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

            // This marks the resize event that follows the load, so OnFormResizeAfter skips it.
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-phase events resize, and only once the post-load event has passed. The
            // flag is cleared unconditionally, so every later resize lays out "Rect".
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "Rect");
            }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent chEvent = itemEvent.CFL_Event;
            // A cancelled choose-from-list has no selection and returns before the form is frozen.
            if (chEvent.SelectedObjects == null)
                return;
            else
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                form.Freeze(true);
                try
                {
                    // Only the first selected row is used, for both the code and the group name.
                    if (chEvent.ChooseFromListUID == "CFL_1") // group cfl
                    {
                        IItemText codeGroup = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.dorbefen_tItemTxt);
                        (codeGroup as UIUDOBean).LoadFromForm(form);
                        codeGroup.U_GrpCode = chEvent.SelectedObjects.GetValue("Code", 0);
                        (codeGroup as UIUDOBean).LoadToForm(form);
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = chEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        // In OK mode, setting the code does not by itself mark the form as
                        // changed, so the mode is switched to update to allow saving.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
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
                // A status change resets the displayed group name. Any error, such as an absent
                // data source, is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch (Exception)
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only this form type reaches the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
