/*
 * Checks and refreshes SAP Business One form data for forms of type DORBEFEN_TestTempl around add,
 * update, delete and load events. Before add, update and delete, it builds a new template document
 * from the form's contents and cancels the event with a translated message when the document's
 * checks fail or an exception occurs. After add, it clears two user data sources; after load, it
 * writes derived state back to the form and sets its controls and mode. Update spans two calls:
 * the Before handler keeps the form and document in fields, and the After handler reuses them and
 * releases the form, so the After call relies on the Before call having run. Each handler freezes
 * the form while it works and releases the COM references it takes.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Statusbar;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using System.Linq.Expressions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
    {
        #region constructor
        public TestProtocolTemplateDataEventHandler() : base() { }
        #endregion
        /// <summary>
        /// Reads the whole form into a new document, then lets LoadToFormBeforeAdd check and
        /// prepare the form; a false result cancels the add and shows the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                // A new document is created for every event, so nothing from an earlier record
                // carries into this check.
                ITestProtocolTemplate tempUdo = UdoFactoryClass.CreateDocument("", UdoFactory.CTTestProtocolTemplate);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription)); 
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a failure while reading the form never
                // lets the record be saved unchecked; the error is also registered with the
                // exception handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message)); 
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block runs whether or not the add was cancelled, so the form is
                // always unfrozen and its reference released.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// After an add, the user data sources TemGrNmDs and TemUseDs are emptied, and any error
        /// while doing so is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource tempDS = tempForm.DataSources;
            SAPbouiCOM.UserDataSources tempUDS = tempDS.UserDataSources;
            // These lookups run outside the try block, so a missing data source throws out of the
            // handler before the form is frozen or any reference is released.
            SAPbouiCOM.UserDataSource groupDS = tempUDS.Item("TemGrNmDs");
            SAPbouiCOM.UserDataSource usageDS = tempUDS.Item("TemUseDs");
            try
            {
                tempForm.Freeze(true);
                groupDS.ValueEx = "";
                usageDS.ValueEx = "";
            }
            catch { }
            finally
            {
                tempForm.Freeze(false);
                // References are released in the reverse order from the one in which they were
                // obtained.
                Memory.ReleaseComObject(usageDS);
                Memory.ReleaseComObject(groupDS);
                Memory.ReleaseComObject(tempUDS);
                Memory.ReleaseComObject(tempDS);
                Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            // Stores the form in a field, not a local, so OnFormDataUpdateAfter can write the same
            // UDO back to the same form. The form is neither unfrozen nor released here; the After
            // handler unfreezes and releases it.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The document is kept in a field so that OnFormDataUpdateAfter can write this
                // same instance back to the form.
                tempUdo = UdoFactoryClass.CreateDocument("", UdoFactory.CTTestProtocolTemplate);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                
                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Writes the document stored by the Before handler back to the stored form. If the update
        /// succeeded, it then puts the form in OK mode and sets the Load user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The form is unfrozen in this branch too, so a failed write-back still leaves it
                // usable. Unlike the Before handler, errors are shown on the status bar instead of
                // through SetBubbleEvent.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message); 
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // A second form reference is taken from the event info and is released in the
            // finally below, together with the stored form.
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // Goes to OK mode even if we updated a record successfully. ERP Forms are responsible for that feature
                if (businessObjectInfo.ActionSuccess == true)
                {
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when no Load data source exists yet. The catch then adds it
                        // as a short number of size 5 and sets it, so the first successful update
                        // creates it and later updates reuse it.
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        currentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                // Both the event's form reference and the one stored by the Before handler are
                // released here.
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Cancels the delete when CanDelete reports that the template cannot be removed; otherwise
        /// it empties TemGrNmDs and TemUseDs before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocolTemplate tempUdo = UdoFactoryClass.CreateDocument("", UdoFactory.CTTestProtocolTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    SAPbouiCOM.DataSource tempDS = tempForm.DataSources;
                    SAPbouiCOM.UserDataSources tempUDS = tempDS.UserDataSources;
                    SAPbouiCOM.UserDataSource groupDS = tempUDS.Item("TemGrNmDs");
                    SAPbouiCOM.UserDataSource usageDS = tempUDS.Item("TemUseDs");
                    try
                    {
                        // Errors while clearing are swallowed by the empty catch, so they never
                        // block an allowed delete.
                        groupDS.ValueEx = "";
                        usageDS.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(usageDS);
                        Memory.ReleaseComObject(groupDS);
                        Memory.ReleaseComObject(tempUDS);
                        Memory.ReleaseComObject(tempDS);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from building or checking the document cancels the delete.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError" , ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// After a record loads, it reads the form into a document, lets LoadToFormAfterLoad update
        /// the form, and sets the form's controls from the document.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocolTemplate tempUdo = UdoFactoryClass.CreateDocument("", UdoFactory.CTTestProtocolTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                CylaLia.ProcessForce.API.UI.Tools.FormTools.SetControlsOnQCTestProtocolTemplateForm(tempForm, tempUdo);
                // Outside view mode the form is forced to OK mode, so a form in view mode keeps
                // its mode after loading.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE) tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors cannot cancel anything here, so they are only shown on the status
                // bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError" , ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Returns true only for an exact match on the form type, so these handlers run for no
        /// other form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl");
        }
    }
}
