/*
 * Drives the item classification form in the SAP Business One UI. Pressing the group link opens
 * the group's master data form, a change to a listed item or a pick from the group
 * choose-from-list runs the document through a form-to-form round trip, and a "Load" counter on
 * the form can suppress matrix loads. Form load builds a RectangleResizer from the form XML's
 * default size, and later resizes rescale the "ClassRect" item. The load handler must run before
 * any resize that rescales, since it creates the resizer and sets the flag that skips the first
 * resize.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core;

using CylaLia.ProcessForce.API.Documents.Batch;
using CylaLia.ProcessForce.API.Documents.LabTest;
using CylaLia.ProcessForce.API.Documents.ManualClose;
using CylaLia.ProcessForce.API.Documents.Other;
using CylaLia.ProcessForce.API.Documents.OutputLog;
using CylaLia.ProcessForce.API.Documents.ResourceAllocation;
using CylaLia.ProcessForce.API.Documents.SerialNumber;
using CylaLia.ProcessForce.API.Documents.WIPClearing;
using CylaLia.ProcessForce.API.Documents.Other.CostingGenerationProcedure;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Documents.ToolsOut;
using CylaLia.ProcessForce.API.Documents.Warehouse.Transaction.ConsumptionIssue;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using CylaLia.Core.Preferences;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using Factory = CylaLia.ProcessForce.API.Core.Factory;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationEventHandler:ApplicationItemEvent
        {
        // Set when the form loads; rescales the frame rectangle on resize.
        private RectangleResizer rectangleResizer;
        #region Init
        public ItemClassificationEventHandler()
        {
            // Starts true so the resize that follows opening the form is not treated as a user
            // resize.
            isFormResizedForInitialization = true;
            // Starts empty, and OnValidateAfter acts only on item UIDs found in this list.
            ItemsToValidate=new List<string>();
        }
        #endregion

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the group link button is handled here; other pressed items pass through
                // untouched.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                   
                    try
                    {
                        Form currentForm = itemEvent.CurrentForm;
                        // The document is filled from the form only to read the group code the
                        // user entered.
                        IItemClassification itemClassificationDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_TItemClassification) as IItemClassification;
                        itemClassificationDocument.LoadFromForm(currentForm);
                        if (String.IsNullOrEmpty(itemClassificationDocument.U_GrpCode))
                            return;

                        // Turns the entered group code into the group table's code; an empty
                        // result means there is no record to open, so nothing happens.
                        string grpCod = GetGroupCode(itemClassificationDocument.U_GrpCode);
                        if (String.IsNullOrEmpty(grpCod))
                            return;
                       
                        // Opens the group in its master data form, using form type "DORBEFEN_31"
                        // and false as the last argument.
                        FormOpener.OpenMasterDataForm("DORBEFEN_31", grpCod, API.Core.ObjectTypes.DORBEFEN_TItemClassificationGroup, false);
                    }
                    catch (Exception ex)
                    {
                        // Errors are registered and shown to the user rather than rethrown, so the
                        // event still ends normally.
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Runs whether or not the form opened, so the default link action is
                        // always cancelled for this button.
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
            // Passes an empty string as the first argument and the group code as the second; the
            // caller handles an empty result.
            return global::CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
               
                // Reads the active form rather than looking up FormUID, so it assumes the item
                // classification form is in front.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                int loadvalue = 0;
                try
                {
                    // "Load" acts as a countdown: with value 2 this load is cancelled and 1 is
                    // stored, the next load is cancelled and 0 stored, and the third goes through.
                    // A missing data source or a non-numeric value is swallowed, and the load is
                    // not suppressed.
                    loadvalue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadvalue > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadvalue - 1).ToString();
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
                // SwitchPanel has an empty body, so this handler currently changes nothing.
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
               
                // Acts only when the value really changed and the item is one registered for
                // validation.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing hides the redraw while the form is rewritten; the finally block
                        // unfreezes it even on error.
                        form.Freeze(true);
                        IItemClassification itemClassificationDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_TItemClassification) as IItemClassification;
                        itemClassificationDocument.LoadFromForm(form);
                        // Reading the form into the document and writing it straight back makes
                        // the form show the values as the document holds them.
                        itemClassificationDocument.LoadToForm(form);

                    }
                    catch (Exception ex)
                    {
                        // Failures go to the status bar as a short error and are not rethrown.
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
                    // Height and width come from the form's XML definition under the working
                    // directory, looked up with the "DORBEFEN_ItemClass_" prefix.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    // A zero height or width, like any exception below, falls back to a 330 by 520
                    // default.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                // Marks the next resize as the one caused by loading, so OnFormResizeAfter skips
                // it.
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
                // Rescales only after the resize is done and only when it is not the first resize
                // after load.
                if (!itemEvent.BeforeAction && isFormResizedForInitialization == false)
                {
                    Form currentForm = itemEvent.CurrentForm;

                    // Only the "ClassRect" item is rescaled.
                    rectangleResizer.Resize(currentForm, new string[] { "ClassRect" });

                }
                // Cleared on every resize, so exactly one resize after each load is skipped.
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
                var eventInfo = itemEvent.CFL_Event;
                // Without selected objects there is no group to copy, so the event ends here.
                if (eventInfo.SelectedObjects == null)
                {
                    return;
                }
                var chooseFromListUID = eventInfo.ChooseFromListUID;
                // Only the "CFL_1" choose-from-list fills the group code; other lists are ignored.
                if (chooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    IItemClassification itemClassificationDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_TItemClassification) as IItemClassification;
                    itemClassificationDocument.LoadFromForm(form);
                    // Takes U_GrpCode from the first selected row only; any further rows are
                    // ignored.
                    itemClassificationDocument.U_GrpCode = eventInfo.SelectedObjects.GetValue("U_GrpCode", 0);

                    // Writes the document back so the form shows the new group code.
                    itemClassificationDocument.LoadToForm(form);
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
        #region "Helpers"
        /// <summary>
        /// This handler only acts on forms whose type is "DORBEFEN_ItemClass".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
        }
        #endregion
    }
}
