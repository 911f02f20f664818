/*
 * Handles UI events for forms whose FormTypeEx is "DORBEFEN_IText", working through an item-text
 * document that is filled from the form and written back to it. Pressing "grpCodLnk" opens the
 * group's master data form. Validation and choose-from-list events refresh or change the group
 * code (U_GrpCode) together with the "GroupName" user data source. A counter in the "Load" user
 * data source cancels matrix loads. The resize state is shared across events: OnFormLoadAfter
 * builds rectangleResizer and sets isFormResizedForInitialization, and the next OnFormResizeAfter
 * consumes that flag instead of resizing.
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Documents;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{

    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starting true means the first resize event this handler sees does not resize
            // anything.
            isFormResizedForInitialization = true;
            // The list starts empty, and only item UIDs added to it trigger the document refresh
            // in OnValidateAfter.
            ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk"){
                    var form = itemEvent.CurrentForm;
                    // A blank document is filled from the current form so that the group code can
                    // be read from the form's own values.
                    IItemText Document = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.ItemTextDocType);
                    
                     (Document as UIUDOBean).LoadFromForm(form);
					// With no group code there is nothing to open, so the press is cancelled and
					// the method returns.
					if(string.IsNullOrEmpty(Document.U_GrpCode)){SetBubbleEvent(false); return;}
					FormOpener.OpenMasterDataForm("DORBEFEN_40", Document.U_GrpCode, false);
					// The event is cancelled after the master data form opens, so the form's
					// default handling of the press does not run.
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
            try{
				 var form=itemEvent.CurrentForm;				 
                // "Load" acts as a countdown of matrix loads to cancel. For example, a value of 2
                // cancels this load and stores "1", the next load is cancelled and stores "0", and
                // the third load proceeds. A missing or non-numeric value throws inside the inner
                // try and is ignored, so the load goes ahead.
                try { var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value); if (load > 0) { SetBubbleEvent(false); form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString(); } } catch { }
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
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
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
                // The refresh runs only when the value actually changed and the item was
                // registered in ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redrawing while fields are rewritten. The finally block
                        // unfreezes the form even when loading fails.
                        form.Freeze(true);
                        // Loading the form into a document and writing it straight back makes the
                        // document's rules reapply to every bound field.
                        IItemText Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextDocType) as IItemText;
                        (Document as UIUDOBean).LoadFromForm(form);
                        (Document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown in the status bar and are not thrown, so a failed
                        // refresh leaves the form as it was.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    var form = itemEvent.CurrentForm;
                    // The value is read directly from the control, not from a data source. The
                    // branch acts only when the user has emptied the field.
                    if (string.IsNullOrEmpty(((SAPbouiCOM.EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        // The displayed group name is cleared first so that it cannot outlive the
                        // code it belongs to.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            IItemText Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextDocType) as IItemText;
                            (Document as UIUDOBean).LoadFromForm(form);
							// The code is blanked on the document before writing back, so the
							// bound U_GrpCode field becomes empty as well.
							Document.U_GrpCode="";
                            (Document as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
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
                    // Default dimensions come from the form's XML definition, looked up under the
                    // current working directory with the prefix "DORBEFEN_IText_".
                    var DefaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    var DefaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    // A zero in either dimension is treated as unreadable, and the fixed 330 by
                    // 520 (height, width) default is used instead.
                    if (DefaultHeight == 0 || DefaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(DefaultHeight, DefaultWidth);
                    }
                }
                catch(Exception ex)
                {
                    // Any failure to read the XML falls back to the same 330 by 520 default.
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // The flag is set so that the resize event following the load is skipped.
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
                // Resizing happens only in the after-phase and only once the initial skip has been
                // used up.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    // Only the "Rect" item is rescaled against the stored default dimensions.
                    rectangleResizer.Resize(form, new string[] { "Rect" });
                }
                // The flag is cleared on every call, so a before-phase resize event also consumes
                // the initial skip.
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
                var cfl = itemEvent.CFL_Event;
                // With no selected objects there is nothing to copy, and the form is left
                // untouched.
                if (cfl.SelectedObjects != null)
                {
                    var form = itemEvent.CurrentForm;
                    form.Freeze(true);
                    try
                    {
                        if (cfl.ChooseFromListUID == "CFL_1")
                        {
                            IItemText document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextDocType);
                            (document as UIUDOBean).LoadFromForm(form);
                            // Only the first selected row (index 0) is used, both for Code and for
                            // U_GrpName.
                            document.U_GrpCode = cfl.SelectedObjects.GetValue("Code", 0);
                            (document as UIUDOBean).LoadToForm(form);
                            form.DataSources.UserDataSources.Item("GroupName").ValueEx = cfl.SelectedObjects.GetValue("U_GrpName", 0);
                            // A form in OK mode is switched to update mode so that the changed
                            // group can be saved. Other modes, such as add, keep their current
                            // mode.
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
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
        void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // The group name display is cleared whenever the form status changes. A missing
                // "GroupName" data source is ignored.
                try {  menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";} catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result;
            try
            {
                // Only events from forms of type DORBEFEN_IText are handled.
                result = itemEvent.FormTypeEx == "DORBEFEN_IText";

            }
            catch (Exception ex)
            {
                throw;
            }
            // The comparison is an exact, case-sensitive string match, so forms with any other
            // type string return false.
            return result;
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
