/*
 * Handles SAP Business One data events for the defect group form, building a defect group document
 * from the factory and loading it from the current form before each add, update, delete and after
 * each load. Failed validation or any exception in a before event cancels the action through
 * SetBubbleEvent with a translated message. Errors in after events are only shown on the status
 * bar. An update spans two events: OnFormDataUpdateBefore stores the form and document in the
 * shared tempForm and tempUdo fields, and OnFormDataUpdateAfter reads them back, so the two calls
 * must come in that order. HandleEvent limits all of this to one form type.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    using CylaLia.Core.Translations;
    using System;
    [EnableEvent("DORBEFEN_DefectGrp")]
    [Log]
    internal partial class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Freezing suppresses redraw while the document reads and writes form data. The finally
        /// block unfreezes and releases the COM form on every path, including a cancelled add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udoDefectGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DefectGroup);
                udoDefectGroup.LoadFromForm(form);
                // When LoadToFormBeforeAdd returns false, the add is cancelled and the document's
                // ErrorDescription is put into the message.
                if (!udoDefectGroup.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_AddError", udoDefectGroup.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a half-checked record is not saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// On success the form is kept in tempForm and not released here, because
        /// OnFormDataUpdateAfter still needs it. On failure it is released at once, since the
        /// update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // With the as cast, a result that is not an IDefectGroup leaves tempUdo null. The
                // next line then throws, and the catch below cancels the update.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DefectGroup) as IDefectGroup;
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo set by OnFormDataUpdateBefore and writes the document's
        /// data back into the form after the update. The update has already happened, so errors are
        /// only shown on the status bar, and the finally block releases the stored form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udoDefectGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DefectGroup);
                udoDefectGroup.LoadFromForm(form);
                // If CanDelete returns false, the delete is cancelled with a fixed message. An
                // exception cancels it with the error text.
                if (!udoDefectGroup.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udoDefectGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DefectGroup);
                udoDefectGroup.LoadFromForm(form);
                udoDefectGroup.LoadToFormAfterLoad(form);
                // Puts the form in OK mode after loading unless it is in view mode, which stays
                // unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only when the form type matches the same identifier used in EnableEvent, so
        /// events from other forms are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
            return result;
        }
    }
}
