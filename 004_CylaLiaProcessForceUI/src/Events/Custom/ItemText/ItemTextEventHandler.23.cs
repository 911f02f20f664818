/*
 * Handles UI events for the DORBEFEN_IText form. It opens the group's master data from a link
 * button, keeps the group code and the "GroupName" user data source in step through validation and
 * choose-from-list, and resizes the "Rect" area from default dimensions read from a form XML file.
 * Several handlers share one pattern: build an empty item text document from the factory, load it
 * from the form, change a field, and load it back to the form while the form is frozen. The
 * isFormResizedForInitialization flag is shared by the constructor, OnFormLoadAfter and
 * OnFormResizeAfter, so the next resize call after the flag is set does no resizing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Custom.ItemText;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler() : base()
        {
            // Starting at true means the first OnFormResizeAfter call after construction only
            // clears the flag and does not call Resize.
            isFormResizedForInitialization = true;
            // The list starts empty, so the first branch of OnValidateAfter runs only for item
            // UIDs that have been added to it.
            ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    var Form = itemEvent.CurrentForm;
                    // A fresh document is filled from the form here only so that the group code
                    // currently shown can be read.
                    var itemText = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                    (itemText as API.Core.UIUDOBean).LoadFromForm(Form);
                    // With no group code there is nothing to open, so the link press is cancelled
                    // and nothing else happens.
                    if (string.IsNullOrEmpty(itemText.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    // This opens the group's master data record (DORBEFEN_40) for the current code.
                    // The default link handling is then cancelled.
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// The "Load" user data source works as a countdown: each call while it is positive cancels
        /// the matrix load and lowers the value by one. For example, a value of 2 cancels the next
        /// two loads and lets the third go through. This handler reads the application's active
        /// form rather than itemEvent.CurrentForm.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // An empty or non-numeric value, or a missing "Load" data source, throws here
                    // and is swallowed by the empty catch, so the load is not cancelled.
                    var loadvalue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadvalue > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadvalue - 1).ToString();
                    }
                }
                catch
                {
                }

            }
            catch (Exception)
            {
                throw;
            }

        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Changed items listed in ItemsToValidate are round-tripped through the document. Clearing
        /// the group code field also clears the group name and the document's group code. Errors in
        /// either path are shown on the status bar instead of propagating.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var Form = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing stops the form from redrawing during the round trip, and the
                        // finally block unfreezes it even if loading fails.
                        Form.Freeze(true);
                        var itemValidation = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                        (itemValidation as API.Core.UIUDOBean).LoadFromForm(Form);
                        (itemValidation as API.Core.UIUDOBean).LoadToForm(Form);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short,
                       SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {

                        Form.Freeze(false);
                    }
                    // The return keeps a listed item from also going through the group code branch
                    // below.
                    return;
                }
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    var form = itemEvent.CurrentForm;

                    var textbox = itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.EditText;
                    // Only an emptied field is handled here. A filled value is set through the
                    // choose-from-list handler instead.
                    if (string.IsNullOrEmpty(textbox.Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {

                            form.Freeze(true);
                            var itemValidation = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                            (itemValidation as API.Core.UIUDOBean).LoadFromForm(form);
                            itemValidation.U_GrpCode = "";

                            (itemValidation as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short,
                           SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {

                            form.Freeze(false);
                        }
                    }

                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both dimensions come from the same form XML under the current working
                    // directory and are looked up with the "DORBEFEN_IText_" prefix.
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_"),
                        width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                    // If either dimension is zero, the fixed 330 by 520 default replaces both. For
                    // example, a height of 0 with a width of 600 still gives 330 by 520.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    // Any failure reading the XML, such as a missing file, falls back to the same
                    // 330 by 520 default.
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // to prevent this event fired for the second time, because for the first time it fires,
                // when containers don't have proper  dimensions
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizing happens only after the action and only when the flag is clear. The flag
                // is cleared on every call, so after it is set exactly one call is skipped,
                // whether that call is before or after the action.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var Form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(Form, "Rect");
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl = itemEvent.CFL_Event;
                // A list closed without a selection returns before the form is frozen, so no
                // unfreeze is needed.
                if (cfl.SelectedObjects == null)
                    return;
                var Form = itemEvent.CurrentForm;
                Form.Freeze(true);
                try
                {


                    var cflUID = cfl.ChooseFromListUID;
                    if (cflUID == "CFL_1")
                    {
                        var itemValidation = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                        (itemValidation as API.Core.UIUDOBean).LoadFromForm(Form);
                        // Only the first selected row (index 0) is used. Its Code becomes the
                        // document's group code, and its U_GrpName fills the "GroupName" user data
                        // source.
                        itemValidation.U_GrpCode = cfl.SelectedObjects.GetValue("Code", 0);
                        (itemValidation as API.Core.UIUDOBean).LoadToForm(Form);
                        Form.DataSources.UserDataSources.Item("GroupName").ValueEx = cfl.SelectedObjects.GetValue("U_GrpName", 0);
                        // Moving from OK mode to update mode lets the changed group code be saved.
                        // Forms in any other mode keep their mode.
                        if (Form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            Form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                    }
                }
                finally
                {
                    Form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Clears the displayed group name whenever the form status changes. A missing "GroupName"
        /// data source throws here and is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {


                try
                {
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception)
                {

                }

            }
            catch (Exception)
            {

                throw;
            }

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {

                // Only forms of type DORBEFEN_IText are handled by this class.
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch (Exception)
            {
                throw;
            }

        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
