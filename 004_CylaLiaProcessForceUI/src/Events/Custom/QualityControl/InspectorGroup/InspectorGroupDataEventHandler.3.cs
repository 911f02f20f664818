/*
 * Handles the data events (add, update, delete and load) of forms whose type is
 * "DORBEFEN_InspectorGrp". Each handler builds an inspector group document from the factory and
 * fills it from the current form. The before-events then run a check and cancel the event through
 * SetBubbleEvent(false, message) if it fails. Updates are split over two calls:
 * OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter uses them and then releases them, so it depends on the earlier call having
 * succeeded. Add, delete and load freeze the form while they work, and release the COM form object
 * in a finally block.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Tools;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal partial class InspectorGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler() { }

        /// <summary>
        /// Adds user defined object before adding it to database 
        /// </summary>
        /// <param name="BusinessObjectInfo">It provides information depoending on the event</param>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken once, outside the try, so the finally block can unfreeze and
            // release it on every path, including the early return after a failed check.
            SAPbouiCOM.Form dataForm = businessObjectInfo.CurrentForm;
            try
            {
                dataForm.Freeze(true);
                IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.INSPECTOR_GROUP);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(dataForm, true);
                // The document is filled from the form and then checked. A false result rejects
                // the add.
                if ((udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(dataForm) == false)
                {
                    // Cancels the add with a message built from the document's ErrorDescription.
                    // The return that follows still runs the finally block.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so nothing is written to the database, and
                // the error is registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                dataForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(dataForm);
            }
        }
        /// <summary>
        /// It occures after data has been added to database during adding form data 
        /// </summary>
        /// <param name="BusinessObjectInfo">Business object info</param>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
        }
        /// <summary>
        /// It occures before data is updated into database 
        /// </summary>
        /// <param name="BusinessObjectInfo">Events information</param>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter reads them after
                // the database update. On success the form is deliberately not released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.INSPECTOR_GROUP);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if ((tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The update is cancelled, so the form is released and the field cleared here.
                    // The success path leaves this to OnFormDataUpdateAfter.
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null check covers an exception thrown before tempForm was assigned.
                if (tempForm != null)
                {
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }
        /// <summary>
        /// It occures after data has been added to database during updating form data 
        /// </summary>
        /// <param name="BusinessObjectInfo">Business object info</param>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
            // Uses the tempForm and tempUdo left by a successful OnFormDataUpdateBefore and writes
            // the document's state back onto the form.
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // Unfreezes on both paths instead of in the finally block, which releases
                // tempForm.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The database update has already happened and cannot be cancelled, so the error
                // is only shown on the status bar.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releasing the form and clearing the field on every path means the next update
                // starts from a fresh form reference.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
            
            
        }
        /// <summary>
        /// It occures before data has been deleted 
        /// </summary>
        /// <param name="BusinessObjectInfo">Events information</param>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Same pattern as the add handler: the form is fetched outside the try so the finally
            // block can always unfreeze and release it.
            SAPbouiCOM.Form dataForm = businessObjectInfo.CurrentForm;
            try
            {
                dataForm.Freeze(true);               
                IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.INSPECTOR_GROUP);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(dataForm, true);
                // The delete is blocked only when CanDelete reports false. Otherwise the event
                // goes on unchanged.
                if (udo.CanDelete() == false)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }                
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                dataForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(dataForm);
            }
        }
        /// <summary>
        /// It occure after data form have been loaded - mostly used in OnFormDataLoad 
        /// </summary>
        /// <param name="BusinessObjectInfo">business object info</param>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form dataForm = businessObjectInfo.CurrentForm;
            try
            {
                dataForm.Freeze(true);
                IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.INSPECTOR_GROUP);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(dataForm, true);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(dataForm);
                // Putting the form in OK mode marks the freshly loaded record as having no pending
                // changes after LoadToFormAfterLoad. A form in view mode is left in view mode.
                if (dataForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    dataForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load cannot be cancelled after the fact, so errors are reported on the status
                // bar instead of through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                dataForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(dataForm);
            }
        }
        /// <summary>
        /// Determines if user defined object's event should be called 
        /// </summary>
        /// <param name="BusinessObjectInfo">Information for event handling </param>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the form type named in the EnableEvent attribute, so events from any other
            // form type are skipped.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
