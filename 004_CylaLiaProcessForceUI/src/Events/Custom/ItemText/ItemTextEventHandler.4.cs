/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_IText and keeps their fields in
 * step with an item-text document object. Most handlers follow the same round trip: create an
 * empty document from the factory, load it from the form, change it, then write it back, with the
 * form frozen in between. The group code is set from a choose-from-list and cleared when its field
 * is emptied, and a link button opens the group in form DORBEFEN_40. Resizing uses a resizer built
 * on form load, and a counter in the "Load" user data source can suppress matrix loads.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Assigned only in OnFormLoadAfter and used by OnFormResizeAfter to resize the "Rect"
        /// item.
        /// </summary>
        private CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer rectangleResizer;
        /// <summary>
        /// When true, the next OnFormResizeAfter call skips resizing and clears the flag. It is set
        /// both by the constructor and after form load.
        /// </summary>
        private bool isFormResizedForInitialization = false;

        public ItemTextEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "grpCodLnk":
                    {
                        Form itemForm = itemEvent.CurrentForm;
                        // The document is created with an empty key and filled from the form, so
                        // U_GrpCode holds whatever group the form currently shows.
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText);
                        (itemText as UIUDOBean).LoadFromForm(itemForm);
                        // With no group code, the press is cancelled and no form opens.
                        if (string.IsNullOrEmpty(itemText.U_GrpCode))
                        {
                            base.SetBubbleEvent(false); 
                            return;
                        }
                        FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
                        // Cancelling the event stops default handling of the link press once the
                        // master-data form is opened.
                        base.SetBubbleEvent(false);
                        break;
                    }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form cForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // A missing data source or a non-numeric value throws here, and the empty catch
                // then lets the load proceed.
                int matrixLoadCount=Convert.ToInt32(cForm.DataSources.UserDataSources.Item("Load").Value);
                // Each positive count blocks one load and decrements. For example, "2" blocks this
                // load and stores "1", the next load is blocked and stores "0", and the third load
                // goes through.
                if(matrixLoadCount>0)
                {
                    SetBubbleEvent(false);
                    cForm.DataSources.UserDataSources.Item("Load").Value = (matrixLoadCount - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemsToValidate starts empty in the constructor, so this branch runs only for item
            // ids added to it later.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form itemForm = itemEvent.CurrentForm;
                try
                {
                    itemForm.Freeze(true);
                    // The form-to-document-to-form round trip rewrites the form fields from the
                    // document's state. Any error is shown on the status bar, and the finally
                    // block always unfreezes the form.
                    IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (itemText as UIUDOBean).LoadFromForm(itemForm);
                    (itemText as UIUDOBean).LoadToForm(itemForm);
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    itemForm.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "grpCodCmb")
            {
                Form itemForm = itemEvent.CurrentForm;
                if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value)) //it is not possible to set blank value there so it means deselect
                {
                    // The displayed group name is cleared before the document's group code is
                    // blanked, so both stay consistent.
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";

                    try
                    {
                        itemForm.Freeze(true);
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                        (itemText as UIUDOBean).LoadFromForm(itemForm);
                        // Writing the emptied code back through LoadToForm clears the bound group
                        // field on the form.
                        itemText.U_GrpCode = "";
                        (itemText as UIUDOBean).LoadToForm(itemForm);
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        itemForm.Freeze(false);
                    }
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            int defaultHeight;
            int defaultWidth;
            try
            {
                // The default size is read from the form XML under the current directory. If the
                // height or width comes back as zero, or if reading throws, the resizer falls back
                // to 330 by 520.
                defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                if ((defaultHeight == 0) || (defaultWidth == 0))
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                else
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception) { rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520); }
            // This re-arms the skip so that the resize event following the load leaves the
            // rectangle alone.
            isFormResizedForInitialization = true;

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizing happens only on after-action events while the flag is clear, and the flag
            // is then cleared in every case. For example, after a load the first resize is skipped
            // and the second one resizes "Rect".
            if (!(itemEvent.BeforeAction || isFormResizedForInitialization))
            {

                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "Rect");
            }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = (SAPbouiCOM.ChooseFromListEvent)(itemEvent.CFL_Event);
            // When SelectedObjects is null, the handler does nothing and the form is never frozen.
            if (cflEvent.SelectedObjects != null)
            {
                Form itemForm = itemEvent.CurrentForm;
                itemForm.Freeze(true);
                try
                {
                    // Only CFL_1 is handled. Any other list just freezes and then unfreezes the
                    // form.
                    if (cflEvent.ChooseFromListUID == "CFL_1")
                    {
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText);
                        (itemText as UIUDOBean).LoadFromForm(itemForm);
                        // Only the first selected row is used: its Code becomes the group code,
                        // and its U_GrpName becomes the displayed name below.
                        itemText.U_GrpCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                        (itemText as UIUDOBean).LoadToForm(itemForm);
                        itemForm.DataSources.UserDataSources.Item("GroupName").ValueEx = cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        // Moving from OK mode to update mode marks the form as changed so the new
                        // group can be saved. Forms in any other mode keep their mode.
                        if (itemForm.Mode == BoFormMode.fm_OK_MODE)
                            itemForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                }
                finally { itemForm.Freeze(false); }
            }
        }

        /// <summary>
        /// This method has no body, so OnItemPressedAfter performs no work.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // The displayed group name is cleared on every status change. If this throws, for
                // example because the data source is missing, the error is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch (Exception) { }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of type DORBEFEN_IText.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }

        /// <summary>
        ///     Placing code in this method will run it for every event
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
