/*
 * Runs the add, update, delete and load data events of defect-group forms through a defect-group
 * document made by the UDO factory. Add, delete and load each build a local document from the form
 * and let it check or refill the form; on failure they either stop the operation with a translated
 * message or show one in the status bar. Update is split: OnFormDataUpdateBefore stores the form
 * and document in static fields, and OnFormDataUpdateAfter writes the document back into that form
 * and releases it, so the two must run in that order. OnFormDataAddAfter does nothing.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Handles data events only for forms whose FormTypeEx is DORBEFEN_DefectGrp; the check is
    /// repeated in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_DefectGrp")]
    internal class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                API.Documents.QualityControl.DefectGroup.IDefectGroup defectGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                defectGroup.LoadFromForm(oForm, true);
                // A false LoadToFormBeforeAdd stops the add; the document's ErrorDescription fills
                // the translated add-error message.
                if (!defectGroup.LoadToFormBeforeAdd(oForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (defectGroup).ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// These fields are static, so every instance shares one form and one document; an update
        /// begun before the previous update's after event has run would overwrite them.
        /// </summary>
        private static API.Documents.QualityControl.DefectGroup.IDefectGroup tempUdo;
        private static SAPbouiCOM.Form tempForm;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // If the factory returns another type, the as cast gives null, and the next line
                // then throws into the catch, which stops the update.
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup) as API.Documents.QualityControl.DefectGroup.IDefectGroup;
                tempUdo.LoadFromForm(tempForm, true);
                // On rejection the form is released here; when the check passes, the form stays in
                // tempForm for the after event.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the document from the before event back into the stored form; the form is
                // unfrozen on both the success path and the error path and is then released in the
                // finally.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // The inner catch handles document errors and returns, and the finally below still
                // unfreezes and releases the form; the outer catch is reached only by a failure in
                // Freeze itself.
                try
                {
                    API.Documents.QualityControl.DefectGroup.IDefectGroup defectGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                    defectGroup.LoadFromForm(oForm, true);

                    // A document that refuses deletion stops it with a message that has no detail;
                    // any other outcome lets the delete go ahead.
                    if (!defectGroup.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                API.Documents.QualityControl.DefectGroup.IDefectGroup defectGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                defectGroup.LoadFromForm(oForm, true);
                defectGroup.LoadToFormAfterLoad(oForm);
                // Once the form is refilled, a form in view mode stays in view mode and every
                // other mode is set to OK.
                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match on DORBEFEN_DefectGrp.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }

        public DefectGroupDataEventHandler()
        {
        }
    }
}
