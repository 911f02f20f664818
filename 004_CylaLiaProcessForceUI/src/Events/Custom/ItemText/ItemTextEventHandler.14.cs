/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_IText", which show an item text
 * document held as a UDO. Most handlers create an IItemText through UdoFactoryClass, fill it from
 * the form with LoadFromForm, change the group code and write it back with LoadToForm. The form is
 * frozen meanwhile so it redraws once. A group is picked through choose-from-list "CFL_1" or
 * cleared by emptying "grpCodCmb", and the "GroupName" user data source holds the group name shown
 * beside it. Form load builds a RectangleResizer that later resize events use, and the
 * isFormResizedForInitialization flag skips the first resize after construction or load.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Framework;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    internal partial class ItemTextEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public ItemTextEventHandler()
            : base()
        {
            // Starts true so the first resize event after construction does not resize;
            // OnFormResizeAfter clears it.
            this.isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter reloads the document only for item UIDs that appear in
            // this list.
            this.ItemsToValidate = new List<string>();
        }

        #endregion Constructors

        #region Methods

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Press on the group code link item; presses on other items pass through
                // untouched.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    Form currentUdoForm = itemEvent.CurrentForm;
                    IItemText document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itgItemText);
                    (document as UIUDOBean).LoadFromForm(currentUdoForm);
                    // With no group code there is nothing to open, so the press is only cancelled.
                    if (string.IsNullOrEmpty(document.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    // Opens the "DORBEFEN_40" master data form on the current group code, then
                    // cancels the bubble so the default press handling does not also run.
                    FormOpener.OpenMasterDataForm("DORBEFEN_40", document.U_GrpCode, false);
                    this.SetBubbleEvent(false);
                }
            }
            catch(Exception ex) { throw; }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Takes the application's active form rather than the form carried by the event.
                Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // "Load" works as a countdown. While it is positive, each matrix load is
                    // cancelled and the value drops by one; a value of 2 cancels the next two
                    // loads and lets the third run. If the data source is missing or does not
                    // convert, the exception is ignored and the load goes ahead.
                    int load = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        this.SetBubbleEvent(false);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch { }
            
        }
            catch (Exception ex) { throw; }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ex) { throw; }
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try { }
            catch (Exception ex) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the value really changed and the item is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form currentForm = itemEvent.CurrentForm;
                    try
                    {
                        // The finally block unfreezes the form even when loading fails; errors go
                        // to the status bar and are not rethrown.
                        currentForm.Freeze(true);
                        // Passing the values from form to document and back lets the document's
                        // own logic refresh the dependent form fields.
                        IItemText document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itgItemText) as IItemText;
                        (document as UIUDOBean).LoadFromForm(currentForm);
                        (document as UIUDOBean).LoadToForm(currentForm);
                    }
                    catch (Exception ex) { ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error); }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form currentForm = itemEvent.CurrentForm;
                    // When the group code field has been emptied, both the shown group name and
                    // the document's U_GrpCode are blanked so they stay in step.
                    if (String.IsNullOrEmpty(((SAPbouiCOM.EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";

                        try
                        {
                            currentForm.Freeze(true);
                            IItemText document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itgItemText) as IItemText;
                            (document as UIUDOBean).LoadFromForm(currentForm);
                            document.U_GrpCode = "";
                            (document as UIUDOBean).LoadToForm(currentForm);
                        }
                        catch (Exception ex) { ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error); }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                try
                {
                    // Reads the default height and width for "DORBEFEN_IText_" from the form XML
                    // under the current directory. If either is zero or reading throws, the
                    // resizer falls back to 330 by 520.
                    int height = RectangleResizer.GetDefaultHeight((Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml"), "DORBEFEN_IText_");
                    int width = RectangleResizer.GetDefaultWidth((Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml"), "DORBEFEN_IText_");
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }

                }
                catch (Exception e)
                {

                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Set again so the resize event that follows the load is skipped.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes the "Rect" item only on after-action events that are not flagged. The
                // flag is cleared on every call, so only one event is skipped.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    Form currentUdoForm = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(currentUdoForm, "Rect");
                }
                this.isFormResizedForInitialization = false;
            }
            catch (Exception ex) { throw; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oData = itemEvent.CFL_Event as ChooseFromListEvent;

                // With no selection there is nothing to apply, and the form is left unfrozen and
                // unchanged.
                if (oData.SelectedObjects != null)
                {
                    Form currentForm = itemEvent.CurrentForm;
                    // Frozen before the try so that the finally block always has a frozen form to
                    // release.
                    currentForm.Freeze(true);

                    try
                    {
                        if (oData.ChooseFromListUID == "CFL_1")
                        {
                            IItemText document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itgItemText);
                            (document as UIUDOBean).LoadFromForm(currentForm);
                            // Only the first selected row is used: its "Code" becomes the group
                            // code and its "U_GrpName" fills GroupName.
                            document.U_GrpCode = oData.SelectedObjects.GetValue("Code", 0);
                            (document as UIUDOBean).LoadToForm(currentForm);
                            currentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = oData.SelectedObjects.GetValue("U_GrpName", 0);

                            // Moving from OK mode to update mode marks the form as changed so the
                            // new group code can be saved.
                            if (currentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                currentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the shown group name whenever the form status changes; any failure, such
                // as a missing data source, is ignored.
                try {  menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = ""; }
                catch (Exception ex) { }
            }
            catch (Exception ex) { throw; }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Restricts this handler to forms whose type is exactly "DORBEFEN_IText".
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch (Exception ex) { throw; }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try {
            
            
            }
            catch (Exception ex) { throw; }
        }

        #endregion Methods
    }
}
