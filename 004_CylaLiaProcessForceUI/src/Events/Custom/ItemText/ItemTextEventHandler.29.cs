/*
 * Drives the item text form in the SAP Business One UI: a link button opens the group master data
 * form, choosing a group from a list fills its code and name, clearing the group field blanks
 * both, and form resizes stretch a rectangle. Most handlers create an IItemText through
 * UdoFactoryClass, fill it from the form with LoadFromForm, optionally change it, and write it
 * back with LoadToForm while the form is frozen. OnFormLoadAfter builds the RectangleResizer that
 * OnFormResizeAfter later uses, and isFormResizedForInitialization makes the first resize after
 * load skip resizing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using System;
    using System.Collections.Generic;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Documents.ItemText;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.Core.Logging;
    using CylaLia.ProcessForce.API;
    using CylaLia.Core2.Utils;
    using CylaLia.Core.Connection;
    using CylaLia.ProcessForce.API.UI;

    /// <summary>
    /// Handles item events only for forms whose FormTypeEx is "DORBEFEN_IText"; HandleEvent filters on
    /// the same value.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// ItemsToValidate starts empty, so the refresh branch of OnValidateAfter only runs for
        /// item IDs added to it later.
        /// </summary>
        public ItemTextEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {

                Form form = itemEvent.CurrentForm;
                // Reading the document from the form picks up the group code as currently entered,
                // including unsaved edits.
                IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cItemText) as IItemText;
                ((itemText as API.Core.UIUDOBean)).LoadFromForm(form);
                var GroupCode = itemText.U_GrpCode;
                // Bubbling is stopped in both cases, so the default press handling never runs;
                // with no group code nothing is opened.
                if (string.IsNullOrEmpty(GroupCode))
                    SetBubbleEvent(false);
                else
                {
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_40", GroupCode, false);
                    SetBubbleEvent(false);
                }

            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The "Load" user data source acts as a counter: each time it is above zero one
                // matrix load is cancelled and the counter drops by one, e.g. 2 suppresses the
                // next two loads and the third proceeds. A non-numeric value or missing data
                // source throws, is swallowed, and the load proceeds.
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
            this.SwitchPanel(ref itemEvent);
        }
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {

                    // Freezing hides the redraw during the read and write-back; finally unfreezes
                    // even when loading fails and the error is shown in the status bar.
                    form.Freeze(true);
                    IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cItemText) as IItemText;
                    ((itemText as API.Core.UIUDOBean)).LoadFromForm(form);
                    ((itemText as API.Core.UIUDOBean)).LoadToForm(form);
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
            else if (itemEvent.ItemUID == "grpCodCmb")
            {
                Form form = itemEvent.CurrentForm;
                // When the group code field is emptied, the displayed group name and the
                // document's U_GrpCode are both blanked so the form and its data stay in step.
                if (string.IsNullOrEmpty(((form.Items.Item("grpCodCmb").Specific) as EditText).Value))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                    try
                    {
                        form.Freeze(true);
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cItemText) as IItemText;
                        ((itemText as API.Core.UIUDOBean)).LoadFromForm(form);
                        itemText.U_GrpCode = "";
                        ((itemText as API.Core.UIUDOBean)).LoadToForm(form);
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
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Default size comes from the form's XML definition under the working directory; a
                // zero in either dimension or any exception falls back to 330 by 520.
                int formHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                int formWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                if (formHeight == 0 || formWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(formHeight, formWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Marks the next resize event, the one that accompanies loading, as the initial one so
            // it does not resize.
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on every resize event, so only one resize is skipped: after load
            // the first event just clears it, and the second resizes "Rect".
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "Rect" });

            }
            this.isFormResizedForInitialization = false;
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent pCFLEvent = itemEvent.CFL_Event;
            // A cancelled list selection has no selected objects, so the method returns before
            // freezing the form.
            if (pCFLEvent.SelectedObjects == null) return;
            Form form = itemEvent.CurrentForm;
            form.Freeze(true);
            try {
                string CFL_UID = pCFLEvent.ChooseFromListUID;


                switch (CFL_UID)
                {
                    case "CFL_1":
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cItemText) as IItemText;
                        ((itemText as API.Core.UIUDOBean)).LoadFromForm(form);
                        // Only row 0 of the selection is used, taking its Code for the document
                        // and its U_GrpName for the display field.
                        itemText.U_GrpCode = pCFLEvent.SelectedObjects.GetValue("Code", 0);
                        ((itemText as API.Core.UIUDOBean)).LoadToForm(form);
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = pCFLEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        // Switching from OK to update mode lets the changed group be saved; add or
                        // find mode is left unchanged.
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        break;
                }
            }
            finally
            {
                form.Freeze(false);
            }
       
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // The group name lives only in a user data source, so it is blanked on status
                // changes; a missing data source is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch (Exception)
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts handling to the same form type named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
