/*
 * Guards the defect group form around add, update, delete and load events by copying the form into
 * a new defect group record and letting that record validate or rewrite the form. Before-events
 * cancel through SetBubbleEvent with a translated message when the record refuses or anything
 * throws, and every exception is also registered with a dialog. Update spans two calls: the before
 * handler stores the form and record in shared fields, and the after handler writes that record
 * back and releases the form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    internal class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form stays frozen while the record reads and rewrites it, and the finally block
        /// unfreezes and releases it whether validation passes, fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessForm = businessObjectInfo.CurrentForm;
            try
            {
                businessForm.Freeze(true);
                IDefectGroup defectGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.BTDefectGroup);
                (defectGroup as UIUDOBean).LoadFromForm(businessForm, true);
                // A false result cancels the add, showing the record's own ErrorDescription; a
                // true result lets the add continue with whatever the record wrote into the form.
                if (!(defectGroup as UIUDOBean).LoadToFormBeforeAdd(businessForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", defectGroup.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception while reading or validating also cancels the add, with the
                // exception text in place of ErrorDescription.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, showDialog: true, exception: ex);
            }
            finally
            {
                businessForm.Freeze(false);
                Memory.ReleaseComObject(businessForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and the record are kept in fields rather than locals because the
                // after-update handler reads this same pair, so the form is released here only
                // when the update is refused.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.BTDefectGroup) as IDefectGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, showDialog: true, exception: ex);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezing is repeated in the catch block rather than placed in finally, so it
                // runs once on either path before the release below.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // Nothing cancels the update at this point, so a failure to write the record back
                // is only reported on the status bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, showDialog: true, exception: ex);
            }
            finally
            {
                // A successful update's form, held since the before handler, is released here.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var SBOForm = businessObjectInfo.CurrentForm;
            try
            {
                SBOForm.Freeze(true);
                IDefectGroup defectGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.BTDefectGroup);
                (defectGroup as UIUDOBean).LoadFromForm(SBOForm, true);
                // CanDelete judges the record read from the form; a refusal gives a fixed message
                // with no detail, unlike the add and update errors.
                if (!defectGroup.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, showDialog: true, exception: ex);
            }
            finally
            {
                SBOForm.Freeze(false);
                Memory.ReleaseComObject(SBOForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessForm = businessObjectInfo.CurrentForm;
            try
            {
                businessForm.Freeze(true);
                IDefectGroup defectGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.BTDefectGroup);
                (defectGroup as UIUDOBean).LoadFromForm(businessForm, true);
                (defectGroup as UIUDOBean).LoadToFormAfterLoad(businessForm);
                // After the record rewrites the form, a form not in view mode is set to OK mode so
                // the loaded record is shown as unchanged; view mode is left as it is.
                if (businessForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    businessForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load failures are reported but cancel nothing.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, showDialog: true, exception: ex);
            }
            finally
            {
                businessForm.Freeze(false);
                Memory.ReleaseComObject(businessForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match on the same form type named in the EnableEvent
            // attribute; any other form returns false and is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
