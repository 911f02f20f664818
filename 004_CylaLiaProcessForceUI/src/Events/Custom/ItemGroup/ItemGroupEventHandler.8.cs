/*
 * Handles SAP Business One UI events for the custom item group form of type DORBEFEN_OIGroup. Each
 * handler uses an item group bean to move form data: it reads the bean from the form, may change
 * it, and writes it back. A link press opens another form in find mode on the group code. A
 * chooser selection writes the chosen group into the form. Matrix loads can be held back by a
 * counter in the "Load" user data source. Form load builds rectangleResizer and sets
 * isFormResizedForInitialization, which the resize handler reads and then clears.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.ItemGroup;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupEventHandler()
        {
            // Starts true so that the first resize event, which arrives while the form is opening,
            // is skipped.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Only the group-code link is handled here. Presses on any other item pass through
                // untouched.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    Form form = itemEvent.CurrentForm;
                    // The bean is created empty through the factory and filled from the form, only
                    // so that U_GGrpCode can be read.
                    var groupBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemGroup) as API.Documents.ItemGroup.IItemGroup;
                    (groupBean as API.Core.UIUDOBean).LoadFromForm(form);
                    var groupCode = groupBean.U_GGrpCode;
                    // Opens the target form through its menu entry and then takes the active form
                    // as that form. This relies on activation making it the active form.
                    CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();

                    Form targetForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                    // Puts the target form in find mode, enters the group code and clicks item
                    // "1", which runs the search for that code. SetBubbleEvent(false) then follows
                    // for the link press.
                    targetForm.Mode = BoFormMode.fm_FIND_MODE;
                    (targetForm.Items.Item("oprCodBox").Specific as EditText).Value = groupCode;
                    targetForm.Items.Item("1").Click();
                    SetBubbleEvent(false);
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
                // Returns true only for this form type, the same one named in EnableEvent.
                return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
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
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Works as a countdown. With "Load" = "2", the next two matrix loads each get
                    // SetBubbleEvent(false) and store "1" and then "0". The third load passes
                    // normally. If the value can't be parsed, the exception is swallowed and the
                    // load passes.
                    int value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (value > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
                    }
                }
                catch
                {

                }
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
                // Acts only when the value actually changed and the item is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing holds redraw while the form is read into the bean and written
                        // back. The finally block unfreezes on both the success and error returns.
                        form.Freeze(true);
                        var groupBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemGroup) as API.Documents.ItemGroup.IItemGroup;
                        (groupBean as API.Core.UIUDOBean).LoadFromForm(form);
                        (groupBean as API.Core.UIUDOBean).LoadToForm(form);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Errors show as a short status bar message instead of propagating to the
                        // caller.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return;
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

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {

                // Skips before-action events and the single resize that follows construction or
                // form load. The flag is cleared after every event, so all later after-action
                // resizes run the resizer.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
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
                    var path = "\\UI\\Forms\\Custom\\ItemGroup\\DORBEFEN_ItemGroupForm.xml";
                    // Reads the default size from the form's XML under the current directory. If
                    // either value is 0 or reading fails, it falls back to 330 and 520, passed in
                    // the same order as Height and Width.
                    var Height = Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                    var Width = Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                    if (Height == 0 || Width == 0)
                        rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(Height, Width);
                }
                catch (Exception)
                {
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                }

                // Re-arms the skip so that the resize caused by this load doesn't resize the
                // rectangle.
                isFormResizedForInitialization = true;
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
                var e = itemEvent.CFL_Event;
                // If the chooser returned no selection, nothing happens. Only chooser "CFL_1" is
                // handled.
                if (e.SelectedObjects == null)
                    return;
                else if (e.ChooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Takes code and name from row 0 only, so just the first selected object
                        // is used.
                        string groupCode = e.SelectedObjects.GetValue("U_GrpCode", 0);
                        string groupName = e.SelectedObjects.GetValue("U_GrpName", 0);
                        var groupBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemGroup) as API.Documents.ItemGroup.IItemGroup;
                        (groupBean as API.Core.UIUDOBean).LoadFromForm(form);
                        // The group code goes to the form through the bean. The name goes
                        // separately into the "GroupName" user data source.
                        groupBean.U_GGrpCode = groupCode;
                        (groupBean as API.Core.UIUDOBean).LoadToForm(form);
                        Core.UI.Tools.FormTools.SetUDSValue(form, "GroupName", groupName);

                        // Moves the form to update mode unless it is in add mode, so that the
                        // changed group code can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    return;
                }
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
