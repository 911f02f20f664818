/*
 * Runs business rules on inspection level form data around add, update, delete and load events,
 * and can cancel the pending operation with a translated message. Each handler builds an
 * inspection level object from the factory and fills it from the current form. Add, delete and
 * load each do all their work in one handler, freezing the form while working and always releasing
 * it at the end. Update is split across two events: the before-handler keeps the form and object
 * in shared fields, and the after-handler reuses them and then releases the form.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    partial class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen only for the duration of this check; the finally block
                // unfreezes and releases it whether the add is accepted, refused or throws.
                form.Freeze(true);
                IInspectionLevel myUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);

                ((UIUDOBean)myUdo).LoadFromForm(form, true);
                // A false result cancels the add through SetBubbleEvent, and the object's
                // ErrorDescription is placed in the translated add-error message.
                if (!((UIUDOBean)myUdo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", myUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Unexpected failures also cancel the add, so a record is never saved after its
                // check throws; the error is also logged through RegisterError.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
              
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        /// <summary>
        /// Stores the form and the loaded object in tempForm and tempUdo so OnFormDataUpdateAfter
        /// can reuse them. This method neither freezes nor (unless the update is refused) releases
        /// the form, so the form must stay live until the after-event runs.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                tempForm = businessObjectInfo.CurrentForm;
                // These fields carry state into OnFormDataUpdateAfter, so each update-before call
                // overwrites whatever a previous update left in them.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the update in the same way as a refused check and also
                // releases the stored form.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }




        }

        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back into the same stored form,
        /// then releases that form in the finally block. Errors are only shown on the status bar
        /// because the update has already happened.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectionLevel myUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                ((UIUDOBean)myUdo).LoadFromForm(form, true);

                // CanDelete decides the outcome, and a refusal uses a fixed quality-control
                // message with no detail text.
                if (!myUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                // Exceptions cancel the delete and include the exception message in the
                // delete-error text.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);

            }
        }

        /// <summary>
        /// After a record loads, LoadToFormAfterLoad refreshes the form from the object built from
        /// that same form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectionLevel myUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);

                ((UIUDOBean)myUdo).LoadFromForm(form, true);
                ((UIUDOBean)myUdo).LoadToFormAfterLoad(form);

                // A form in any mode other than view, such as add or update, is set to OK mode. A
                // view-mode form keeps its read-only mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load problems are reported on the status bar and logged instead of cancelling
                // anything, since the load has already completed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);

            }
        }
        /// <summary>
        /// This handler receives events only for forms of type DORBEFEN_InspectionLvl, matching the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so only this one form type is handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
