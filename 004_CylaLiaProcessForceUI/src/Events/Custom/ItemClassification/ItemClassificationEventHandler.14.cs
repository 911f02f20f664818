/*
 * Handles SAP Business One UI events for item classification forms, accepting only forms whose
 * FormTypeEx is "DORBEFEN_ItemClass". Several handlers build a fresh item classification document,
 * load it from the form, optionally change it, and write it back. The link button opens the
 * matching group master form, and a choose-from-list pick sets the group code. A "Load" user data
 * source counter cancels matrix loads. OnFormLoadAfter creates the resizer and sets the
 * initialization flag, and OnFormResizeAfter reads and clears that flag, so load must run before
 * the first resize.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using DataTable = System.Data.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    internal partial class ItemClassificationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true, so the first resize event after construction skips resizing.
        /// </summary>
        public ItemClassificationEventHandler()
        {
            this.isFormResizedForInitialization = true;
            // Only item UIDs in this list trigger the reload in OnValidateAfter; while it is
            // empty, none do.
            this.ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;

                        // A fresh document is filled from the form only to read the group code
                        // currently shown.
                        IItemClassification itemClassification = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                        (itemClassification as UIUDOBean).LoadFromForm(form);
                        if (!String.IsNullOrEmpty(itemClassification.U_GrpCode))
                        {
                            // Translates U_GrpCode into the code of the group's table record; an
                            // empty result opens no form.
                            string gCode = GetGroupCode(itemClassification.U_GrpCode);
                            if (!String.IsNullOrEmpty(gCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_31", gCode, ObjectTypes.ItemClassificationGroup, false);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Runs on success and on error, so the default link action for this press
                        // is always cancelled.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetGroupCode(string grpCode)
        {
            return ItemDetails.GetItemClassificationGroupTableCode(String.Empty, grpCode);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Uses the application's active form rather than itemEvent.CurrentForm.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // If reading or parsing "Load" throws, the empty catch swallows it and the
                    // matrix load goes ahead.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    // Each positive count cancels one load and decrements the counter. For
                    // example, "2" cancels this load and writes "1", the next load is cancelled
                    // and writes "0", and the third load proceeds.
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (--load).ToString();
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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {

                // The reload runs only when the value actually changed and the item UID is in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezes the form during the round trip, and the finally block unfreezes
                        // it even when loading fails.
                        form.Freeze(true);
                        // Loads the document from the form and writes it straight back, so the
                        // form shows whatever values the document yields after loading.
                        IItemClassification itemClassification = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                        (itemClassification as UIUDOBean).LoadFromForm(form);
                        (itemClassification as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors here go to the status bar as a short error message instead of the
                        // exception handler.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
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
                    // Reads the default height and width from the form XML using the item prefix.
                    // A zero in either value, or any exception, falls back to 330 by 520.
                    int h = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    int w = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");

                    if (h == 0 || w == 0)
                    {
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        this.rectangleResizer = new RectangleResizer(h, w);
                    }
                }
                catch (Exception)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                // Re-arms the flag so the resize that follows the form load does not rescale
                // "ClassRect".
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
                // Rescales "ClassRect" only on the after-action and only when this resize is not
                // the one that follows initialization.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    string[] names = new string[] { "ClassRect" };
                    rectangleResizer.Resize(form, names);
                }
                // Cleared on every resize, so only one resize after each load is skipped.
                this.isFormResizedForInitialization = false;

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
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // SelectedObjects is null when the list closes without a selection, so nothing
                // changes.
                if (cflEvent.SelectedObjects == null)
                {
                    return;
                }
                string cflID = cflEvent.ChooseFromListUID;
                if (cflID == "CFL_1")
                {
                    Form form = itemEvent.CurrentForm;
                    IItemClassification itemClassification = (IItemClassification)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification);
                    (itemClassification as UIUDOBean).LoadFromForm(form);
                    // Takes U_GrpCode from the first selected row (index 0) only; any other
                    // selected rows are ignored.
                    itemClassification.U_GrpCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                    (itemClassification as UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            try
            {
                // Events from any other form type are not handled by this class.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
