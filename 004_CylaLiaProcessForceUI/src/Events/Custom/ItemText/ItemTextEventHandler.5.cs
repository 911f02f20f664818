/*
 * Handles SAP Business One UI events for "DORBEFEN_IText" forms and keeps an item text document's
 * group code in step with the form. Most handlers create a fresh INDText document through
 * UdoFactoryClass, copy the form into it with LoadFromForm, adjust the group code, and write it
 * back with LoadToForm, with the form frozen while they do. The "Load" user data source acts as a
 * countdown that cancels matrix loads. The isFormResizedForInitialization flag makes the first
 * resize after construction or form load skip the rectangleResizer, which OnFormLoadAfter builds.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against, so the
    /// two should be changed together.
    /// </summary>
    [Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public ItemTextEventHandler()
            : base()
        {
            // Starting as true makes OnFormResizeAfter ignore the first resize it sees, after
            // which that method clears the flag.
            isFormResizedForInitialization = true;
            // An item UID must be in this list for OnValidateAfter to rebuild the form from the
            // document after that item changes.
            ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Pressing the group code link opens the group master data form for the group code
                // currently entered on the form.
                if(itemEvent.ItemUID== "grpCodLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IItemText itemTextDocument = (UdoFactoryClass.CreateDocument("", ObjectTypes.INDText));
                    (itemTextDocument as UIUDOBean).LoadFromForm(form);
                    // With no group code there is nothing to open, but the press is still
                    // cancelled so default handling does not run.
                    if(string.IsNullOrEmpty(itemTextDocument.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    FormOpener.OpenMasterDataForm("DORBEFEN_40", itemTextDocument.U_GrpCode, false);
                    // Cancelling the event after opening the master data form stops default
                    // handling of the link press.
                    SetBubbleEvent(false);
                }

            }
            catch (Exception) { throw; }

        }
        public override void OnMatrixLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The active form is used here, not itemEvent.CurrentForm.
                SAPbouiCOM.Form form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
                int Load;
                try
                {
                    // "Load" works as a counter: while it is positive, each matrix load is
                    // cancelled and the counter drops by one. For example, 2 cancels the next two
                    // loads and lets the third through. A missing data source or a non-numeric
                    // value throws inside this block, is swallowed, and the load goes ahead.
                    Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (Load > 0) 
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    }
                }
                catch { }
               
            }
            catch (Exception) { throw; }
        }
            public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception) { throw; }
        }
            public override void OnValidateBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }
            public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form is read into a fresh document and written straight back. This refreshes
                // the form from the document's values after a listed item changes.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing suppresses redraws during the round trip, and the finally block
                        // unfreezes the form even when an error is reported.
                        form.Freeze(true);
                        IItemText itemTextDocument = (UdoFactoryClass.CreateDocument("", ObjectTypes.INDText) as IItemText);
                        (itemTextDocument as UIUDOBean).LoadFromForm(form);
                        (itemTextDocument as UIUDOBean).LoadToForm(form);
                    }
                    catch(Exception ex)
                    {
                        // Errors are shown on the status bar and not rethrown, so the validate
                        // event still completes.
                        Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if(itemEvent.ItemUID == "grpCodCmb")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    // When the group code field is emptied, the shown group name and the
                    // document's U_GrpCode are both cleared so they stay consistent.
                    if (string.IsNullOrEmpty(((SAPbouiCOM.EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            IItemText itemTextDocument = (UdoFactoryClass.CreateDocument("", ObjectTypes.INDText) as IItemText);
                            (itemTextDocument as UIUDOBean).LoadFromForm(form);
                            itemTextDocument.U_GrpCode = "";
                            (itemTextDocument as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }
            public override void OnFormLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The default size is read from the form XML under the current working
                    // directory, using the given prefix.
                    int height = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    int width = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    // A zero height or width, or any exception while reading, falls back to a
                    // fixed 330 by 520 size.
                    if (height == 0 || width == 0)
                        rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
                catch(Exception)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                // The flag is set so the resize event that follows loading does not resize the
                // rectangle again.
                isFormResizedForInitialization = true;

            }
            catch (Exception) { throw; }
        }
            public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action resizes that are not the initial one reposition the "Rect"
                // item.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                // The flag is cleared on every call, so exactly one resize event is skipped after
                // each initialization.
                isFormResizedForInitialization = false;
            }
            catch (Exception) { throw; }
        }
            public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.IChooseFromListEvent CFLEvent = itemEvent.CFL_Event;
                // With no selected objects there is nothing to apply, and the form is left
                // untouched.
                if (CFLEvent.SelectedObjects == null) return;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // The form is frozen before the try block, so the finally block always unfreezes
                // it, including on exceptions.
                form.Freeze(true);
                try
                {
                    if (CFLEvent.ChooseFromListUID == "CFL_1")
                    {
                         IItemText itemTextDocument = (UdoFactoryClass.CreateDocument("", ObjectTypes.INDText));
                        (itemTextDocument as UIUDOBean).LoadFromForm(form);
                        // Only the first selected row is used; its "Code" becomes the document's
                        // group code, and its "U_GrpName" is shown as the group name.
                        itemTextDocument.U_GrpCode = CFLEvent.SelectedObjects.GetValue("Code", 0);
                        (itemTextDocument as UIUDOBean).LoadToForm(form);
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = CFLEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        // A form in OK mode is switched to update mode so the changed group counts
                        // as an edit to save. Other modes, such as add, are left as they are.
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;  
                    }                  
                }
                finally
                {
                    form.Freeze(false); 
                }
                return;
            }
            catch (Exception) { throw; }
        }
        private void SwitchPanel(ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // Any form status change clears the displayed group name. Failures, such as a
                    // missing "GroupName" data source, are ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception) { }
            }
            catch (Exception) { throw; }
        }

        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type "DORBEFEN_IText" are handled by this class.
                return (itemEvent.FormTypeEx == "DORBEFEN_IText");
            }
            catch (Exception) { throw; }
        }

        public override void OnEveryEvent(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }
    }
}
