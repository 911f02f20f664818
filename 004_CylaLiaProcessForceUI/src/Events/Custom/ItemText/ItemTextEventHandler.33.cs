/*
 * Handles UI item events on forms whose extended type is "DORBEFEN_IText", keeping the stored
 * group code and the "GroupName" user data source in step. Several handlers share one pattern:
 * create an ItemText document through the UDO factory, fill it from the form with LoadFromForm,
 * change a field, and write it back with LoadToForm while the form is frozen. The resize handler
 * depends on the rectangleResizer and isFormResizedForInitialization values set by the constructor
 * and by OnFormLoadAfter, so the first resize after either is skipped. A numeric "Load" user data
 * source acts as a counter that cancels matrix loads.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// Handles item events only for forms of type "DORBEFEN_IText", as HandleEvent also checks; other
    /// forms are ignored.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Setting the flag here makes the first resize event skip resizing. ItemsToValidate
            // starts empty, so the first branch of OnValidateAfter matches no item while the list
            // stays empty.
            this.isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only the group link button is handled; presses on other items pass through
            // untouched.
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                CylaLia.ProcessForce.API.Documents.ItemText.IItemText itemText = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(
                    string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText);

                ((itemText as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                // With no group code on the form there is nothing to open, so the press is
                // cancelled without opening a form.
                if (string.IsNullOrEmpty(itemText.U_GrpCode))
                {
                    SetBubbleEvent(false);
                    return;
                }
                // Opens the group master data form "DORBEFEN_40" on the stored code; bubbling is then
                // stopped so the platform does not also follow the link itself.
                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
                SetBubbleEvent(false);

            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The counter is read from the application's active form, not from
                // itemEvent.CurrentForm.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try 
                { 
                    // Each load seen while the counter is positive is cancelled and the counter
                    // drops by one; for example "2" cancels the next two loads and leaves "0". A
                    // missing or non-numeric "Load" source lands in the empty catch, and the load
                    // goes ahead.
                    int loadedPos = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value); 
                    if (loadedPos > 0) 
                    { 
                        SetBubbleEvent(false); 
                        form.DataSources.UserDataSources.Item("Load").Value = (loadedPos - 1).ToString(); 
                    } 
                } catch { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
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

        public override void OnValidateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // A changed item listed in ItemsToValidate sends the form's values into a fresh
                // document and writes them straight back. Errors go to the status bar instead of
                // propagating, and the finally block unfreezes the form either way.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    try
                    {
                        form.Freeze(true);
                        var itemText = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText);

                        ((itemText as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                        ((itemText as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    // The item is read as an EditText. Only the cleared case is handled here:
                    // GroupName is emptied and U_GrpCode is blanked in the document and written
                    // back. A non-empty value is set through the choose-from-list instead.
                    if (string.IsNullOrEmpty(((SAPbouiCOM.EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            var itemText = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText);

                            ((itemText as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                            itemText.U_GrpCode = "";
                            ((itemText as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {
                try
                {
                    // The default height and width for the "DORBEFEN_IText_" entry are read from
                    // the form XML under the current working directory.
                    int initialHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml",
                                           "DORBEFEN_IText_");

                    int initialWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml",
        "DORBEFEN_IText_");
                    // If either size comes back as zero, or reading throws, the resizer falls back
                    // to 330 by 520.
                    if (initialHeight == 0 || initialWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(initialHeight, initialWidth);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Raising the flag again means the resize event that follows loading is skipped
                // rather than applied.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The "Rect" item is resized only on after-action events once the flag is clear.
                // For example, load sets the flag, the first resize is skipped and clears it, and
                // the second resize resizes. This relies on rectangleResizer having been set by
                // OnFormLoadAfter.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form MyForm = itemEvent.CurrentForm;

                    rectangleResizer.Resize(MyForm, "Rect");
                    
                }
                // The flag is cleared on every call, including one with BeforeAction set.
                this.isFormResizedForInitialization = false;
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {

                SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = (SAPbouiCOM.ChooseFromListEvent)(itemEvent.CFL_Event);
                // When the list is closed with nothing chosen, there are no selected objects, so
                // the method returns before freezing the form.
                if (chooseFromListEvent.SelectedObjects == null)
                    return;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                form.Freeze(true);
                try
                {
                    string cflid = chooseFromListEvent.ChooseFromListUID;
                    // Only "CFL_1" is handled. Row 0 of the selection supplies both the code and
                    // the displayed name, so only the first chosen record is used.
                    if (cflid == "CFL_1")
                    {
                        CylaLia.ProcessForce.API.Documents.ItemText.IItemText itemText = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText);

                        ((itemText as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                        itemText.U_GrpCode = chooseFromListEvent.SelectedObjects.GetValue("Code", 0);
                        ((itemText as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(form);
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = chooseFromListEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        // The form is moved from OK to update mode so that the changed group code
                        // can be saved; other modes are left as they are.
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // Every status change blanks the shown group name. An error, such as a missing
                    // "GroupName" source, is ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception) { };
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Events from any other form type are not handled by this class.
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
