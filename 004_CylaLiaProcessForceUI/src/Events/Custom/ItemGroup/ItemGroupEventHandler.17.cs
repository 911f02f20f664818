/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_OIGroup". Several handlers create
 * an IItemGroup object from the factory, fill it from the form, sometimes change it, and write it
 * back, so the form stays in step with that object. Pressing the link item opens another form
 * through a menu and searches it for the shown group code. A count kept in the "Load" user data
 * source blocks matrix loads, and a flag makes the first resize after a form load skip resizing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    using System;
    using CylaLia.ProcessForce.UI.Events.Custom;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContentPanel;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Core;
    using  System.Collections.Generic;
    using CylaLia.ProcessForce.API.Documents.ItemGroup;
    using CylaLia.Core.Connection;

    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        public ItemGroupEventHandler()
        {
            // Starting true means the first OnFormResizeAfter call only clears the flag and does
            // not resize.
            this.isFormResizedForInitialization = true;
            // OnValidateAfter acts only on item IDs in this list, which starts empty.
            this.ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                var activeForm = itemEvent.CurrentForm;
                // Built with an empty key and filled from the current form, so it carries the
                // group code the user sees.
                var grpCode = (Factory.UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)__ObjectTypes.em_ItemGroup) as IItemGroup);
                (grpCode as UIUDOBean).LoadFromForm(activeForm);

                var value = grpCode.U_GGrpCode;
                // Activating the menu opens the target form, which the next line reads as the
                // active form, so this order matters.
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                var f = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // Find mode is set before the code goes into "oprCodBox", so clicking item "1"
                // searches for that code.
                f.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                var tbx = (f.Items.Item("oprCodBox").Specific as EditText);
                tbx.Value = value;
                f.Items.Item("1").Click();
                // Cancels the standard processing of this press once the search has run.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var activeForm = itemEvent.CurrentForm;
            try
            {
                // "Load" counts matrix loads to block: a value of 2 blocks this load and stores 1,
                // the next load is blocked and stores 0, and later loads go ahead. A missing
                // source or a value that is not a number is swallowed, and the load proceeds.
                var loadvalue = Convert.ToInt32(activeForm.DataSources.UserDataSources.Item("Load").Value);
                if (loadvalue > 0)
                {
                    this.SetBubbleEvent(false);
                    activeForm.DataSources.UserDataSources.Item("Load").Value = (loadvalue - 1).ToString();
                }
            }
            catch { }           
            
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }      

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed value on a listed item starts the round trip.
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form_ = itemEvent.CurrentForm;
                try
                {
                    // Freezing hides redraws while every field is rewritten; the finally block
                    // unfreezes even if loading throws.
                    form_.Freeze(true);
                    IItemGroup grpCode = (Factory.UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)__ObjectTypes.em_ItemGroup) as IItemGroup);
                    (grpCode as UIUDOBean).LoadFromForm(form_);
                    (grpCode as UIUDOBean).LoadToForm(form_);
                }
                catch (Exception ex)
                {
                    // Errors go to the status bar instead of propagating to the caller.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form_.Freeze(false);
                }
            }
        }    
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The path is joined to the process's current directory, so the file is read
                // relative to where the program runs.
                var path = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                var height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                var width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                // A zero height or width, or any exception while reading, falls back to 330 by
                // 520.
                if (height == 0 || width == 0)
                    this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(height, width);
            }
            catch (Exception)
            {
                this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
            }
            // Sets the flag again, so the resize event that follows this load leaves the rectangle
            // alone.
            this.isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) 
        {
            // Resizes "Rect" only on after-action events, and not on the first call after
            // construction or load, because the flag is cleared on every call.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, "Rect");
            }
            this.isFormResizedForInitialization = false;
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent AChooseFromListEvent = itemEvent.CFL_Event;
            // With no selection, such as a closed list, nothing changes.
            if (AChooseFromListEvent.SelectedObjects == null) return;
            string lChooseFromListUID = AChooseFromListEvent.ChooseFromListUID;
            if (lChooseFromListUID == "CFL_1")
            {
                SAPbouiCOM.Form form_ = itemEvent.CurrentForm;
                try
                {
                    form_.Freeze(true);
                    // Only the first selected row, index 0, is used.
                    string code = AChooseFromListEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                    string name = AChooseFromListEvent.SelectedObjects.GetValue("U_GrpName", 0);


                    IItemGroup grpCode = (Factory.UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)__ObjectTypes.em_ItemGroup) as IItemGroup);
                    (grpCode as UIUDOBean).LoadFromForm(form_);
                    // The code is set between reading and writing the form, so only that field
                    // changes and the others are written back with their current values.
                    grpCode.U_GGrpCode = code;
                    (grpCode as UIUDOBean).LoadToForm(form_);

                    // The name goes to a user data source, not to the object.
                    CylaLia.Core.UI.Tools.FormTools.SetUDSValue(form_, "GroupName", name);
                    // Marks an existing record as changed so it can be saved; add mode is kept so
                    // a new record is still added.
                    if (form_.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form_.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form_.Freeze(false);
                }
            }
        }        
      
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }
    }
}
