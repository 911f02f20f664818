/*
 * Handles UI item events for the item group form: HandleEvent accepts only events whose form type
 * is DORBEFEN_OIGroup, and the overrides react to link presses, matrix loads, validation, form
 * load and resize, and choose-from-list picks. Several handlers round-trip form data through an
 * item group UDO document created by UdoFactoryClass: LoadFromForm reads the form into it, a field
 * may be changed, and LoadToForm writes it back. Form load builds a RectangleResizer from the form
 * XML's default size. The isFormResizedForInitialization flag makes the first resize event after
 * construction or load skip resizing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Custom.NotableDate;
using CylaLia.ProcessForce.UI.Register.UDO;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.Services;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupEventHandler()
        {
            // Starts true so the first resize event only clears the flag and does not call Resize.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter reacts only to item UIDs that are in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The link button opens the linked record. It reads U_GGrpCode from the current
                // form, opens the DORBEFEN_38 form through its menu, enters the code in oprCodBox
                // in find mode and clicks item "1" to run the search.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var Form = itemEvent.CurrentForm;
                    var Doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_OIGroup) as API.Documents.ItemGroup.IItemGroup;

                    (Doc as UIUDOBean).LoadFromForm(Form);

                    var oprCode = Doc.U_GGrpCode;

                    Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();

                    // Relies on the menu activation having made the newly opened form the active
                    // one.
                    var frmOPR = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                    frmOPR.Mode = BoFormMode.fm_FIND_MODE;

                    (frmOPR.Items.Item("oprCodBox").Specific as EditText).Value = oprCode;
                    frmOPR.Items.Item(@"1").Click();

                    // Cancels the default handling of the press, since the linked form has already
                    // been opened above.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    // "Load" holds a count of matrix loads to cancel. For example, a value of 2
                    // cancels the next two loads, storing 1 and then 0, and later loads proceed.
                    // If the data source is missing or its value is not a number, the empty catch
                    // lets the load go ahead.
                    int loadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if (loadCounter > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                    }
                }
                catch
                { }
            }
            catch (Exception ex)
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The round trip runs only when a listed item's value has actually changed.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing stops redraws while the document rewrites the form. The finally
                        // block unfreezes it even when loading fails.
                        form.Freeze(true);

                        var Doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_OIGroup) as API.Documents.ItemGroup.IItemGroup;

                        (Doc as UIUDOBean).LoadFromForm(form);
                        (Doc as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Failures are shown on the status bar and are not rethrown, so the
                        // validate event itself completes.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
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
                    var fileName = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // The default size is read from the form XML using the given prefix. A zero
                    // height or width, or any exception, falls back to 330 by 520.
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + fileName, "DORBEFEN_OIGroup_");
                    var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + fileName, "DORBEFEN_OIGroup_");
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {

                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Set so the resize that follows the load does not resize the form again.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on the after-action and not on the first resize after construction
                // or load.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var Form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(Form, "Rect");

                }
                // Cleared on every call, so all later resize events do resize the form.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent cfl = itemEvent.CFL_Event;

                // SelectedObjects is null when the list is closed without a selection.
                if (cfl.SelectedObjects == null)
                    return;

                if (cfl.ChooseFromListUID == "CFL_1")//Item Group
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row (index 0) is used.
                        string grpCode = cfl.SelectedObjects.GetValue("U_GrpCode", 0);
                        string grpName = cfl.SelectedObjects.GetValue("U_GrpName", 0);

                        API.Documents.ItemGroup.IItemGroup itemGrp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_OIGroup);
                        (itemGrp as UIUDOBean).LoadFromForm(form);
                        itemGrp.U_GGrpCode = grpCode;
                        (itemGrp as UIUDOBean).LoadToForm(form);
                        // The group name is kept in the GroupName user data source, not in the UDO
                        // document.
                        FormTools.SetUDSValue(form, "GroupName", grpName);

                        // Switching to update mode makes the changed code count as an edit to
                        // save; add mode is left unchanged.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type DORBEFEN_OIGroup are handled here.
                return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
