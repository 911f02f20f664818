/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_OIGroup by reading the form into
 * an item group document bean and writing it back. Pressing the link item opens another form
 * through a menu and searches it by the group code. A choose-from-list pick copies a group code
 * and name into the form. A RectangleResizer built on form load resizes the "Rect" item on later
 * resizes, with isFormResizedForInitialization skipping the first resize event. Matrix loads are
 * suppressed while a "Load" counter in a user data source stays positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the flag so the first resize event after construction does not call the resizer,
        /// which is only built in OnFormLoadAfter.
        /// </summary>
        public ItemGroupEventHandler()
            : base()
        {
            isFormResizedForInitialization = true;
            // Starts empty, and OnValidateAfter reloads the form only for item UIDs added to this
            // list.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            string groupCode;
            SAPbouiCOM.Form form;

            // Only the link item is handled here, and other pressed items bubble as usual.
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                form = itemEvent.CurrentForm;
                // A blank document is filled from the current form so that the group code comes
                // from what the form holds.
                IItemGroup ItemGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                (ItemGroup as UIUDOBean).LoadFromForm(form);
                groupCode = ItemGroup.U_GGrpCode;
                // Activating the menu opens the target form, which the next line takes to be the
                // active form.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                SAPbouiCOM.Form item01Form = ConnectionHolder.Application.Forms.ActiveForm;
                // Find mode is set before the search field is filled, so pressing item "1" runs a
                // search for this group code.
                item01Form.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                (item01Form.Items.Item("oprCodBox").Specific as SAPbouiCOM.EditText).Value = groupCode;
                item01Form.Items.Item("1").Click();
                // Cancels the default handling of the link press, since the target form has
                // already been opened and searched.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Each suppressed load lowers the counter by one, so a value of "2" cancels the
                // next two matrix loads and lets the third through. A missing data source or a
                // non-numeric value is caught silently, and the load then proceeds.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
                if (ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the form is rebuilt, and the finally block
                        // unfreezes it even when loading fails.
                        form.Freeze(true);
                        IItemGroup ItemGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                        (ItemGroup as UIUDOBean).LoadFromForm(form);
                        (ItemGroup as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors go to the status bar instead of propagating out of the event.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                string path = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                // The default size is read from the form XML under the current working directory.
                // A zero for either dimension, or any exception, falls back to 330 by 520.
                var defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);

            }
            // Makes the resize event that follows the form load skip resizing.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction)
            {
                if (!isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
            }
            // Cleared after every resize event, including before-action ones, so only the first
            // event after load or construction is skipped.
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent ChooseFromListEvent = itemEvent.CFL_Event;
            // A cancelled choose-from-list has no selection, so nothing is changed.
            if (ChooseFromListEvent.SelectedObjects == null)
            {
                return;
            }
            string ChooseFromListUID = ChooseFromListEvent.ChooseFromListUID;
            if (ChooseFromListUID == "CFL_1")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Only the first selected row is used, even if several are chosen.
                    string GroupCode = (string)ChooseFromListEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                    string GroupName = (string)ChooseFromListEvent.SelectedObjects.GetValue("U_GrpName", 0);
                    IItemGroup ItemGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                    (ItemGroup as UIUDOBean).LoadFromForm(form);
                    ItemGroup.U_GGrpCode = GroupCode;
                    (ItemGroup as UIUDOBean).LoadToForm(form);
                    FormTools.SetUDSValue(form, "GroupName", GroupName);
                    // Update mode marks an existing record as changed, while add mode is kept so
                    // that a new record can still be added.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Routes to this handler only the events whose form type matches the registered one.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler only handles events from forms of type DORBEFEN_OIGroup.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
            return result;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
