/*
 * Runs the defect group form's data events: before add, before update, after update, before delete
 * and after load. Each handler builds a defect group document through UdoFactoryClass and fills it
 * from the current form. It then runs a check or transfer step on that document. A false result or
 * an exception in a before-event cancels the event with SetBubbleEvent, shows a translated message
 * and registers the error. Updates span two events: OnFormDataUpdateBefore stores the form and
 * document in tempForm and tempUdo, and OnFormDataUpdateAfter reads them back.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    internal partial class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while the document is checked; the finally block unfreezes and releases
        /// the form even when the check throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // The document is filled from the form before LoadToFormBeforeAdd decides whether
                // the add may go on.
                IDefectGroup oUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                ((UIUDOBean)oUdo).LoadFromForm(oForm, true);
                if (!((UIUDOBean)oUdo).LoadToFormBeforeAdd(oForm))
                {
                    // SetBubbleEvent(false, ...) cancels the add and puts the document's
                    // ErrorDescription into the translated add-error message.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", oUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// The form is released here only when the update is refused or throws. On success,
        /// tempForm and tempUdo stay set, and OnFormDataUpdateAfter releases the form later.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup) as IDefectGroup;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);


                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                Memory.ReleaseComObject(tempForm);
            }


        }



        /// <summary>
        /// Relies on tempUdo and tempForm having been set by OnFormDataUpdateBefore. The finally
        /// block releases tempForm whether LoadToForm succeeds or throws.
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
                // Nothing is cancelled at this point, so the error only goes to the status bar and
                // to ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IDefectGroup oUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                ((UIUDOBean)oUdo).LoadFromForm(oForm, true);
                // A false result from CanDelete blocks the deletion. The translated message for
                // this case carries no extra detail.
                if (!oUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IDefectGroup oUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                ((UIUDOBean)oUdo).LoadFromForm(oForm, true);
                ((UIUDOBean)oUdo).LoadToFormAfterLoad(oForm);
                // View mode is left unchanged. Any other mode the form is in after
                // LoadToFormAfterLoad is set to OK mode.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals the string in the EnableEvent attribute are
            // handled. Any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }

    }
}
