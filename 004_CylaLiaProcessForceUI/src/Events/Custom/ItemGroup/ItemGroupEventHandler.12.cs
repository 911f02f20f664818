/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_OIGroup", the only type HandleEvent
 * accepts. Pressing the "grpCodLnk" link opens a form through a menu and searches it for the group
 * code on the current form. Validation and choose-from-list events copy the form into an
 * IItemGroup document and write it back with LoadToForm. Form load builds a RectangleResizer from
 * the form XML's default size, and later resizes apply it to "Rect". The
 * isFormResizedForInitialization flag makes the first resize after construction or load skip
 * resizing.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupEventHandler()
        {
            // Starts true so the first resize event after construction is skipped;
            // OnFormResizeAfter clears it.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter reloads the form only for item ids found in this list.
            this.ItemsToValidate = new System.Collections.Generic.List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only this link item is intercepted; other presses bubble normally.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    Form oForm = itemEvent.CurrentForm;
                    // Reading the form into a document gives U_GGrpCode as a typed property
                    // instead of reading a data source by hand.
                    var itemGroup = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.pf_ItemGroup) as IItemGroup;                    
                    (itemGroup as UIUDOBean).LoadFromForm(oForm);
                    string grpCode = itemGroup.U_GGrpCode;
                    // Activating the menu opens the target form, and the next line takes that form
                    // as the active one.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    var moduleForm = ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode is set before the value is written, so pressing item "1" runs a
                    // search by the code instead of adding a record.
                    moduleForm.Mode = BoFormMode.fm_FIND_MODE;
                    (moduleForm.Items.Item("oprCodBox").Specific as EditText).Value = grpCode;
                    moduleForm.Items.Item("1").Click(BoCellClickType.ct_Regular);
                    // Cancels the default handling of the link press, since the target form has
                    // already been opened.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    // "Load" works as a countdown: with value 2, the next two matrix loads are
                    // cancelled (2 to 1, then 1 to 0), and the third runs. If reading or
                    // converting fails, the load goes ahead unchanged.
                    var pHeight = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);                    
                    if (pHeight > 0)
                    {

                        this.SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (pHeight - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception e)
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
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Skips validations where the value did not change.
                if (itemEvent.ItemChanged)
                {
                    if (this.ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        Form form = itemEvent.CurrentForm;
                        try
                        {
                            // Freezing stops redraws during the reload; the finally block
                            // unfreezes even after an error, and errors go to the status bar
                            // instead of propagating.
                            form.Freeze(true);
                            // Loading the form into the document and writing it back rewrites the
                            // form from the document's values.
                            var udoDocument = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.pf_ItemGroup) as IItemGroup;
                            (udoDocument as UIUDOBean).LoadFromForm(form);
                            (udoDocument as UIUDOBean).LoadToForm(form);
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
            catch (Exception e)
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
                    var filepath = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // Both sizes come from the form XML under the current working directory, keyed
                    // by the "DORBEFEN_OIGroup_" prefix. A zero in either one, or any exception,
                    // falls back to 330 by 520.
                    var height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + filepath, "DORBEFEN_OIGroup_");
                    var width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + filepath, "DORBEFEN_OIGroup_");
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                }
                // Set again so that the resize event that follows loading does not resize.
                isFormResizedForInitialization = true;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only after the action and only when the flag is clear. The flag is
                // cleared on every call, so each later resize event applies the resizer.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form oForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(oForm, new string[] { "Rect" });
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent pCFL = (ChooseFromListEvent)itemEvent.CFL_Event;
                // A null selection ends the handler with no change to the form.
                if (pCFL.SelectedObjects == null) return;
                var cflId = pCFL.ChooseFromListUID;
                if (cflId == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row is used.
                        string GrpCode = pCFL.SelectedObjects.GetValue("U_GrpCode", 0);
                        string GrpName = pCFL.SelectedObjects.GetValue("U_GrpName", 0);
                        IItemGroup udoDocument = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.pf_ItemGroup);
                        (udoDocument as UIUDOBean).LoadFromForm(form);
                        // The code is set after loading the form, so LoadToForm writes it back
                        // together with the form's other current values. The group name goes into
                        // the "GroupName" user data source instead.
                        udoDocument.U_GGrpCode = GrpCode;
                        (udoDocument as UIUDOBean).LoadToForm(form);
                        FormTools.SetUDSValue(form, "GroupName", GrpName);
                        // Moves the form to update mode so the change can be saved, but keeps add
                        // mode when a new record is being created.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The dispatcher sends events to this handler only for this form type.
            return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
        }
    }
}
