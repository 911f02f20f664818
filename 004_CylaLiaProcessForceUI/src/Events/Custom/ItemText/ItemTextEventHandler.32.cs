/*
 * Handles UI events for forms of type "DORBEFEN_IText", covering the group-code link button, the
 * group choose-from-list, field validation, matrix loading and form resizing. Most edits follow
 * one pattern: create an item text document from the factory, copy the form's values into it with
 * LoadFromForm, change a field, then write it back with LoadToForm, all between Freeze(true) and
 * Freeze(false). The handler keeps two pieces of shared state. The first is the rectangleResizer
 * built on form load. The second is the isFormResizedForInitialization flag, which makes the first
 * resize event after construction or load be ignored. The "GroupName" user data source shows the
 * chosen group's name and is cleared when the code is emptied or the form status changes.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Resources;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    using API.Core.Factory;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Documents.ItemText;
     

    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starting as true means the first resize event reaching OnFormResizeAfter does not
            // move any items.
            isFormResizedForInitialization = true;
            // OnValidateAfter reloads the form only for item UIDs held in this list, and the list
            // starts empty.
            ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Pressing the link opens the master data form for the group code currently on the
                // form. The bubble event is cancelled, so the default link behaviour never runs.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    Form oForm = itemEvent.CurrentForm;
                    IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITEXT);
                    (itemText as UIUDOBean).LoadFromForm(oForm);

                    // With no group code there is nothing to open, but the press is still
                    // swallowed.
                    if (string.IsNullOrEmpty(itemText.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }

                    FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
                    SetBubbleEvent(false);


                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This reads the application's active form, not the form carried by the event.
                Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {

                    // "Load" works as a countdown. Each matrix load while it is above zero is
                    // cancelled and the value goes down by one, so a value of 2 blocks the next
                    // two loads and ends at 0. A missing data source or a non-numeric value
                    // throws, and the empty catch lets the load go ahead.
                    int Load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (Load > 0)
                    {
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();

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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A changed item that is in ItemsToValidate has the form's values round-tripped
                // through a new document object. Any failure is shown on the status bar and not
                // passed on.
                if (itemEvent.ItemChanged  && ItemsToValidate.Contains( itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try 
	                {	        
		                // Freezing stops the form from repainting during the reload. The finally
		                // block unfreezes it even when the reload throws.
		                form.Freeze(true); 
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITEXT) as IItemText;
                        (itemText as UIUDOBean).LoadFromForm(form);
                        (itemText as UIUDOBean).LoadToForm(form);
	                }
	                catch (Exception exc)
	                {
                        ConnectionHolder.Application.StatusBar.SetText(exc.Message,SAPbouiCOM.BoMessageTime.bmt_Short,SAPbouiCOM.BoStatusBarMessageType.smt_Error);
	                }
                    finally
	                {
                        form.Freeze(false);
	                }
                }
                else if (itemEvent.ItemUID == "grpCodCmb" )
                {
                    Form oForm = itemEvent.CurrentForm;
                    // Clearing the group code field resets both the displayed group name and
                    // U_GrpCode, so neither still points at the old group.
                    if(string.IsNullOrEmpty( (itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.EditText).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                                                    try 
	                {	        
		                oForm.Freeze(true); 
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITEXT) as IItemText;
                        (itemText as UIUDOBean).LoadFromForm(oForm);
                                // The code is blanked on the document and then written back, so
                                // the bound field also ends up empty.
                                itemText.U_GrpCode = "";
                        (itemText as UIUDOBean).LoadToForm(oForm);
	                }
	                catch (Exception exc)
	                {
                        ConnectionHolder.Application.StatusBar.SetText(exc.Message,SAPbouiCOM.BoMessageTime.bmt_Short,SAPbouiCOM.BoStatusBarMessageType.smt_Error);
	                }
                    finally
	                {
                        oForm.Freeze(false);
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
                    // The default height and width come from the form's XML definition, found
                    // under the current working directory.
                    int Height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    int Width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    
                    // If either size comes back as 0, or reading throws, the resizer falls back to
                    // 330 high by 520 wide. Height is passed first.
                    if ( Height == 0 ||  Width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);

                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(Height, Width);                   
                    }

                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
               
                // Setting this again makes the resize that comes with opening the form count as
                // initial, so it is skipped.
                this.isFormResizedForInitialization = true;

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
                // Items in "Rect" are resized only on after-action events once the initial resize
                // has passed. The flag is cleared on every call, so only one resize is skipped
                // each time it is set.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(oForm, "Rect");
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

                SAPbouiCOM.ChooseFromListEvent cFLEvent = itemEvent.CFL_Event;
                // Without selected objects, for example when the list is closed with nothing
                // picked, nothing changes.
                if (cFLEvent.SelectedObjects != null)
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    // The form is frozen before the try block, and the finally block always
                    // unfreezes it.
                    oForm.Freeze(true);
 try 
	{	        
		 
		                switch ( cFLEvent.ChooseFromListUID )
                        {

                            // Only "CFL_1" is handled, and other choose-from-list UIDs fall
                            // through with no effect.
                            case "CFL_1":
                                 IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITEXT);
                                 (itemText as UIUDOBean).LoadFromForm(oForm);
                                 
                                 // Only the first selected row (index 0) is used. Its Code goes
                                 // into the document and its U_GrpName into GroupName.
                                 itemText.U_GrpCode = cFLEvent.SelectedObjects.GetValue("Code", 0);
                                 (itemText as UIUDOBean).LoadToForm(oForm);
                                 oForm.DataSources.UserDataSources.Item("GroupName").ValueEx = cFLEvent.SelectedObjects.GetValue("U_GrpName", 0);
                                // Changing a form in OK mode to Update mode marks it as edited so
                                // the change can be saved. Add and Find modes are left as they
                                // are.
                                if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) 
                     oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                                break;

                       }
        }
	                catch (Exception)
	{
		throw;	 
	}
    finally
	{
		 oForm.Freeze(false);
	}
            
                    
               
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

        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // Any status change clears the displayed group name. Errors, such as a missing
                    // data source, are ignored.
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
                // Only events from forms of type "DORBEFEN_IText" are routed to this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch (Exception)
            {

                throw;
            }
        }


        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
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
