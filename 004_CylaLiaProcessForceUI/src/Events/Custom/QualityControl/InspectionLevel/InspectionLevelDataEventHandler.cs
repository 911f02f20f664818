/*
 * Handles data events for the SAP Business One inspection level form. Before an add, update or
 * delete, it builds an inspection level object from the form's current values. If that object
 * rejects the action, the handler cancels it with a translated message. After a load or an update,
 * it writes the object's data back into the form. HandleEvent limits all of this to forms whose
 * FormTypeEx is "DORBEFEN_InspectionLvl". The update handlers share state through the class fields
 * tempForm and tempUdo, while the add, delete and load handlers each freeze their own form, then
 * unfreeze and release it in finally.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.SystemObjects;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Models;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;
using CylaLia.Core.Translations;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectionLvl")]
    partial class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler()
        {

        }
        /// <summary>
        /// Proces of adding a new InsepctionLevelDocument, Add UI will start
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form's COM reference is released in finally, so it must not be used after this
            // method returns.
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // The factory gives an empty inspection level object, and LoadFromForm fills it
                // from the form before the pre-add check runs.
                IInspectionLevel tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectionLevel);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeAdd cancels the add through
                // SetBubbleEvent(false), putting the object's ErrorDescription into the translated
                // message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and is then registered with ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing here runs on both success and failure, so the form is not left frozen
                // by an error.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// No work happens after an add, because every check for adding runs in
        /// OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        /// <summary>
        /// Proces of updating a InspectionLevel document
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Assigned to fields rather than locals, because OnFormDataUpdateAfter reuses this
                // same form and object.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectionLevel) as IInspectionLevel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The form is released here only when the update is refused. On success it
                    // stays held for OnFormDataUpdateAfter, which releases it.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }

        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore. It writes the
        /// object's data back into the form, unfreezes it, and releases it in finally.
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
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// Proces of deleting a InspectionLevel document
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectionLevel tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectionLevel);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A delete is cancelled with a translated message whenever the object's CanDelete
                // returns false.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the delete and is registered with ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectionLevel tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectionLevel);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // After a load, the form is set to OK mode unless it is in view mode, which is
                // left as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors cannot cancel anything, so they are only shown on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact string comparison against the same form type named in the EnableEvent
            // attribute, so forms of any other type are ignored.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl");
        }
    }
}
