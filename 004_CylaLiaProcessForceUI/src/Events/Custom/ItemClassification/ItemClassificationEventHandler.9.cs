/*
 * Handles the SAP Business One UI events of the form whose type is "DORBEFEN_ItemClass", which
 * HandleEvent checks before any handler runs. Most handlers build an item classification document
 * from the factory, fill it from the current form, change it if needed and write it back to the
 * form. A shared flag, isFormResizedForInitialization, skips the first resize after construction
 * or load, and a "Load" user data source counts matrix loads to suppress.
 */
using CylaLia.Core;
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationEventHandler : ApplicationItemEvent
    {
        public ItemClassificationEventHandler()
        {
            // Starting true means the first resize event after construction is skipped and only
            // clears the flag.
            isFormResizedForInitialization = true;
            // Starts empty, and OnValidateAfter reloads the form only for item UIDs held in this
            // list.
            ItemsToValidate = new List<String>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                try
                {
                    SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                    // The document is created empty and filled from the form's current values, so
                    // unsaved edits to the group code are seen.
                    API.Documents.ItemClassification.IItemClassification Document = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemsClassification) as API.Documents.ItemClassification.IItemClassification;
                    (Document as UIUDOBean).LoadFromForm(currentForm);

                    if (!String.IsNullOrEmpty(Document.U_GrpCode))
                    {
                        // The group code entered on the form is turned into a group table code,
                        // and the group form opens only when that lookup returns a non-empty
                        // value.
                        string grpCode = GetGroupCode(Document.U_GrpCode);
                        if (!String.IsNullOrEmpty(grpCode))
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_31", grpCode, ObjectTypes.ItemsClassificationGroup, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); 
                }
                finally {                    
                    // Runs even after an error, so the press on the link button is always consumed
                    // and the default link behaviour never runs.
                    SetBubbleEvent(false);
                }
            }
        }

        private string GetGroupCode(string grpCode)
        {
            return ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }

       
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Uses the application's active form, not the FormUID passed in.
                SAPbouiCOM.Form Form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    
                    // The "Load" value counts loads still to be cancelled: with "2", the next two
                    // matrix loads are stopped and the value ends at "0", after which loads
                    // proceed. A missing data source or a non-numeric value falls into the inner
                    // catch, and the load goes ahead.
                    int load = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        Form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();                                              
                    }
                }
                catch
                { }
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

        #region Checkers

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Only a changed value in one of the listed items triggers the reload, so plain
                // focus moves do nothing.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {

                    SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing stops the form from redrawing during the round trip, and the
                        // finally block unfreezes it even if loading fails.
                        currentForm.Freeze(true);

                        API.Documents.ItemClassification.IItemClassification Document = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemsClassification) as API.Documents.ItemClassification.IItemClassification;

                        (Document as API.Core.UIUDOBean).LoadFromForm(currentForm);
                        (Document as UIUDOBean).LoadToForm(currentForm);

                    }
                    catch (Exception ex)
                    {
                        // Errors are shown on the status bar and not rethrown, so validation of
                        // the field still completes.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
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
                    // The default size is read from the form's XML definition under the working
                    // directory, using the "DORBEFEN_ItemClass_" prefix.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    // A zero for either dimension, or any exception while reading, falls back to a
                    // height of 330 and a width of 520.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Set again on every load, so the first resize after the form opens is not applied
                // to "ClassRect".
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
                // For example, after a load the flag is true, so the first resize only clears it
                // and every later after-action resize rescales "ClassRect".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(Form, "ClassRect");
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw; 
            }
        }
        #endregion


        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                // A closed list with nothing chosen leaves SelectedObjects null and the form
                // unchanged.
                if (cfl.SelectedObjects == null)
                    return;

                string CFLId = cfl.ChooseFromListUID;

                if (CFLId == "CFL_1")
                {
                    SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                    API.Documents.ItemClassification.IItemClassification Document = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemsClassification);
                    (Document as API.Core.UIUDOBean).LoadFromForm(currentForm);
                    // Only the first selected row, index 0, is used, and any other selected rows
                    // are ignored.
                    Document.U_GrpCode = cfl.SelectedObjects.GetValue("U_GrpCode", 0);
                    (Document as API.Core.UIUDOBean).LoadToForm(currentForm);
                }
            }
            catch (Exception ex)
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
                // Events from any other form type return false and go to no other handler of this
                // class.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
            }
            catch (Exception ex)
            {
                throw; 
            }
        }
    }
}
