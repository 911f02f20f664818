/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_IText", which edit an item text
 * document. Most handlers read the form into a new IItemText document from UdoFactoryClass, change
 * it, and write it back to the form, freezing the form while they do so. The "GroupName" user data
 * source shows the group name next to the group code, and the "Load" user data source counts
 * matrix loads that should be suppressed. A RectangleResizer is built when the form loads, and the
 * isFormResizedForInitialization flag makes the first resize event after construction or load do
 * nothing.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.MasterData.Employee;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [LogIt]
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starts as true so the first OnFormResizeAfter call after construction skips
            // resizing; that handler clears the flag on every call.
            isFormResizedForInitialization = true;

            // Starts empty. OnValidateAfter reloads the document only for item UIDs held in this
            // list.
            this.ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // "grpCodLnk" opens the group master data form "DORBEFEN_40", keyed by the group
                // code currently on the form.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    SAPbouiCOM.Form documentForm = itemEvent.CurrentForm;
                    // The document is filled from the form's current values through LoadFromForm,
                    // not read from the database.
                    IItemText document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIText);
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(documentForm);

                    // With no group code there is nothing to open, but bubbling is still cancelled
                    // so SAP's default link action never runs.
                    if (string.IsNullOrEmpty(document.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    FormOpener.OpenMasterDataForm("DORBEFEN_40", document.U_GrpCode, false);                    
                    // Bubbling is cancelled after the form is opened, so only this handler acts on
                    // the press.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This uses the application's active form, not itemEvent.CurrentForm.
                SAPbouiCOM.Form oDocForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // "Load" holds a count of matrix loads to skip. For example, "2" cancels this
                    // load and stores "1", the next load is cancelled and stores "0", and later
                    // loads go through.
                    int load = Convert.ToInt32(oDocForm.DataSources.UserDataSources.Item("Load").Value);
                    // A missing data source or a value that is not an integer throws here. The
                    // empty catch below swallows it, and the load goes ahead normally.
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        oDocForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception) { throw; }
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
            catch (Exception) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This runs only when the value really changed and the item is listed. Loading
                // from the form and writing straight back makes the form show the values the
                // document object holds.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form oDocForm = itemEvent.CurrentForm;                  
                    try
                    {
                        // Freezing stops redraws during the round trip, and the finally block
                        // unfreezes the form even if loading fails.
                        oDocForm.Freeze(true);                        
                        var instance = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIText) as IItemText;
                        (instance as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oDocForm);
                        (instance as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oDocForm);                        
                    }
                    catch (Exception ex)
                    {
                        // Errors during the round trip are shown briefly on the status bar instead
                        // of being rethrown.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oDocForm.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    SAPbouiCOM.Form oDocForm = itemEvent.CurrentForm;
                    // When the group code field is cleared, the displayed group name is cleared
                    // too. U_GrpCode is then set to empty on the document and written back, so
                    // both fields stay in step.
                    if (string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.EditText).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";

                        try
                        {
                            oDocForm.Freeze(true);                            
                            var instance = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIText) as IItemText;
                            (instance as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oDocForm);
                            instance.U_GrpCode = "";
                            (instance as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oDocForm);                            
                        }
                        catch (Exception ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            oDocForm.Freeze(false);
                        }
                    }

                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The default size comes from the form's XML definition, found under the
                    // current working directory, using the "DORBEFEN_IText_" prefix.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                    // A zero height or width means no usable default was read. In that case it
                    // falls back to a height of 330 and a width of 520.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(defaultHeight, defaultWidth);

                    
                }
                catch (Exception)
                {
                    // Any error while reading the XML also falls back to 330 by 520, so
                    // rectangleResizer is always set after this handler.
                    this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                }                
                // Set to true so the resize event that follows the load does not resize the
                // rectangle.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            { throw; }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The flag skips exactly one event. After a load, the first resize sees true, does
                // nothing and clears the flag. The next user resize calls Resize on the "Rect"
                // item.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                { 
                    SAPbouiCOM.Form oDocForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(oDocForm, "Rect");
                }

                this.isFormResizedForInitialization = false;
            }
            catch (Exception) { throw; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // SelectedObjects is null when the user closes the choose-from-list without
                // picking anything.
                if (oCFLEvento.SelectedObjects == null)
                    return;

                SAPbouiCOM.Form oDocForm = itemEvent.CurrentForm;
                oDocForm.Freeze(true);
                try
                {
                    
                    // Only "CFL_1" is handled. It takes "Code" and "U_GrpName" from the first
                    // selected row, index 0.
                    if (oCFLEvento.ChooseFromListUID == "CFL_1")
                    {
                        IItemText instance = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIText);
                        (instance as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oDocForm);
                        instance.U_GrpCode = oCFLEvento.SelectedObjects.GetValue("Code", 0);
                        (instance as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oDocForm);

                        // The group name is not stored on the document, so it goes straight into
                        // the "GroupName" user data source.
                        UserDataSource udsGroupName = oDocForm.DataSources.UserDataSources.Item("GroupName");
                        udsGroupName.ValueEx = oCFLEvento.SelectedObjects.GetValue("U_GrpName", 0);

                        // Moving from OK to Update mode marks the form as changed, so the new
                        // group can be saved. Other modes, such as Add, are left as they are.
                        if (oDocForm.Mode == BoFormMode.fm_OK_MODE)
                            oDocForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    
                }
                finally
                {
                    oDocForm.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            { 
                try
                {
                    // A status change clears the displayed group name. Errors are ignored, for
                    // example when the form has no "GroupName" data source.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception) { }
            }
            catch (Exception) { throw; }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type "DORBEFEN_IText" are routed to this handler.
                bool performed = (itemEvent.FormTypeEx == "DORBEFEN_IText");

                return performed;
            }
            catch (Exception) { throw; }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            { }
            catch (Exception) { throw; }
        }


    }
}
