/*
 * Handles the SAP Business One UI events of the custom item group form, which is form type
 * DORBEFEN_OIGroup. Most handlers build an IItemGroup document from the UDO factory, load it from
 * the form and, where needed, write it back. The link button opens the form behind menu
 * DORBEFEN_38 and searches it for the group code. The choose-from-list handler writes the picked
 * code and name into the form. The isFormResizedForInitialization flag makes the first resize
 * after construction or form load skip rescaling, and a "Load" user data source counts matrix
 * loads still to be cancelled.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.API.Documents.Items;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Models.Translation;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    internal partial class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemGroupEventHandler()
        {
            // Starting as true makes the first OnFormResizeAfter skip rescaling; that call then
            // clears the flag.
            isFormResizedForInitialization = true;
            // OnValidateAfter reacts only to item UIDs in this list, and the list starts empty.
            ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("grpCodLnk")) {
                    Form frm = itemEvent.CurrentForm;
                    IItemGroup oGroup = (IItemGroup)ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup);
                    ((UIUDOBean)oGroup).LoadFromForm(frm);

                    // The group code read from this form becomes the search key on the form that
                    // opens next.
                    string oprCode = oGroup.U_GGrpCode;


                    // Activating the menu opens that form and makes it the active one, so the next
                    // line takes it to be the form just opened.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate(); // UDO switch
                    Form oprFrm = ConnectionHolder.Application.Forms.ActiveForm;
                    
                    // Find mode, then entering the code in oprCodBox and clicking button "1", runs
                    // a search for that code.
                    oprFrm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                    ((SAPbouiCOM.EditText)oprFrm.Items.Item("oprCodBox").Specific).Value = oprCode;
                    oprFrm.Items.Item("1").Click();
                    // Cancels the bubble so the link's default press handling does not also run.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex) { throw; }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try {
                Form frm = itemEvent.CurrentForm; 

                try {
                    // "Load" works as a countdown: while it is above zero, each matrix load is
                    // cancelled and the count drops by one, so 2 cancels the next two loads. A
                    // missing source or a non-numeric or empty value throws, the empty catch
                    // swallows it, and the load goes ahead.
                    var breakLoop = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                    if (breakLoop > 0) 
                    {
                        SetBubbleEvent(false);
                        frm.DataSources.UserDataSources.Item("Load").Value = (breakLoop - 1).ToString();
                    }                    

                } catch { } 

            }
            catch (Exception ex) { throw; }
        }
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                 this.SwitchPanel(ref itemEvent);
            }
            catch (Exception ex) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only changed values on listed items trigger the round trip through the document.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form frm = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen while the document writes its values back, and the
                        // finally block unfreezes it even after an error.
                        frm.Freeze(true);
                        IItemGroup oGroup = (IItemGroup)ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup);
                        ((UIUDOBean)oGroup).LoadFromForm(frm);
                        ((UIUDOBean)oGroup).LoadToForm(frm);
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown on the status bar instead of being rethrown.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                         
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                string xmlPath = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";

                try {
                    // The default size is read from the form XML, with the path taken relative to
                    // the process's current directory.
                    int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + xmlPath, "DORBEFEN_OIGroup_");
                    int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + xmlPath, "DORBEFEN_OIGroup_");
                    // A zero height or width, or any failure while reading, falls back to 330 by
                    // 520.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(height, width);
                } catch (Exception ex) { 
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                // Re-arms the flag so the resize that follows a form load does not rescale.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Rescales only after the event and only once the initialization resize has
                // passed, and then only the "Rect" item.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form frm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(frm, new string[] { "Rect" });
                }
                // The flag is cleared on every call, so each time it is armed exactly one resize
                // is skipped.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex) { throw; }
        }
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var cFLEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
                // A cancelled choose-from-list has no selected objects, and the handler then does
                // nothing.
                if (cFLEvent.SelectedObjects == null) return;
                string chooseFromListUID = cFLEvent.ChooseFromListUID;
                if (chooseFromListUID == "CFL_1")
                {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        frm.Freeze(true);
                        // Only the first selected row, index 0, is used.
                        string key = cFLEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        string name = cFLEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        IItemGroup oGroup = (IItemGroup)ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup);
                        ((UIUDOBean)oGroup).LoadFromForm(frm);
                        // Only the code goes through the document; the name goes straight into the
                        // GroupName user data source.
                        oGroup.U_GGrpCode = key;
                        ((UIUDOBean)oGroup).LoadToForm(frm);
                        FormTools.SetUDSValue(frm, "GroupName", name);
                        // Moving to update mode marks the form as changed, but add mode is left
                        // alone so that a new record is still added.
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Limits this handler to forms of type DORBEFEN_OIGroup.
            return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
        }
        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
