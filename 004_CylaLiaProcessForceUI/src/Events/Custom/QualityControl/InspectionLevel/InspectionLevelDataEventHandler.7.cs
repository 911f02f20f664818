/*
 * Validates and synchronises inspection level records on their form around add, update, delete and
 * load. Add, delete and load each create a fresh inspection level object from the factory, fill it
 * from the form and run one check or refresh step while the form is frozen. A failed check stops
 * the event with a translated message. Update spans two events: the before handler keeps the form
 * and object in tempForm and tempUdo, and the after handler reuses them to refresh the form and
 * then releases the form. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Builds an object from the current form and lets LoadToFormBeforeAdd decide whether the
        /// add may proceed. When it returns false, the add is stopped and the object's
        /// ErrorDescription is shown in the translated add error.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_InspectionLvl);
                (udo as UIUDOBean).LoadFromForm(oForm, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also stops the add, so a half-read form is never saved.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success, failure and exception alike, so the form is never left frozen
                // and the COM reference is always released.
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Only the first half of an update; the fields set here are consumed by
        /// OnFormDataUpdateAfter, so the two must run in that order.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals because the after-update handler needs the
                // same form and object.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_InspectionLvl) as IInspectionLevel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // Released only when the update is stopped; on success the form stays
                    // referenced until OnFormDataUpdateAfter releases it.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // On an exception the form is released here as well, since the after-update step
                // may not follow a stopped update.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Relies on tempUdo and tempForm from OnFormDataUpdateBefore and writes the object's
        /// values back onto the form once the update has gone through.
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
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form kept since the before-update step, whether or not the refresh
                // succeeded.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_InspectionLvl);
                (udo as UIUDOBean).LoadFromForm(oForm, true);
                // When CanDelete returns false, the delete is stopped with a fixed message that
                // takes no detail argument.
                if (!udo.CanDelete())
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_InspectionLvl);
                (udo as UIUDOBean).LoadFromForm(oForm, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(oForm);
                // After the form is refreshed from the loaded record, any mode other than view is
                // reset to OK mode so the load itself does not leave the record marked as changed.
                if(oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors only go to the status bar, because a load event is not stopped here.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match, so the handlers above run only for this one form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
