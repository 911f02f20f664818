/*
 * Handles data events of the sampling table form, and HandleEvent filters them by form type. Each
 * handler builds a new sampling-table UDO through UdoFactoryClass, fills it from the open form,
 * and lets the UDO check or rewrite the form. A false result or an exception cancels the event
 * through SetBubbleEvent with a translated message. The update pair shares state:
 * OnFormDataUpdateBefore stores the form and UDO in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so it relies on the before handler having run for the same
 * update.
 */
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_SamplingTbl")]
    internal partial class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        public SamplingTableDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new record before it is saved; when LoadToFormBeforeAdd returns false, the
        /// add is cancelled and the UDO's ErrorDescription is shown.
        /// </summary>
        [Trace]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form OpenForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraw while the UDO reads and writes many form items; the
                // finally block unfreezes and releases the COM reference on every path, including
                // a cancel or an exception.
                OpenForm.Freeze(true);
                ISamplingTable tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SamplingTableUDO);
                (tempUdo as UIUDOBean).LoadFromForm(OpenForm, true);
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeAdd(OpenForm)))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                };
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, so nothing is saved when validation could not
                // finish.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                OpenForm.Freeze(false);
                Memory.ReleaseComObject(OpenForm);
            }
        }

        [Trace]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Keeps the form and UDO in the shared fields instead of locals, because
        /// OnFormDataUpdateAfter reads both once the save is done.
        /// </summary>
        [Trace]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SamplingTableUDO) as ISamplingTable;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the UDO's state back to the form after the update is saved, using tempUdo and
        /// tempForm as OnFormDataUpdateAfter's before-handler left them; failures only show a
        /// status bar message and do not call SetBubbleEvent.
        /// </summary>
        [Trace]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Asks the UDO whether the loaded record may be deleted; a false CanDelete cancels the
        /// delete with a fixed message that carries no further detail.
        /// </summary>
        [Trace]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form OpenForm = businessObjectInfo.CurrentForm;

            try
            {
                OpenForm.Freeze(true);
                ISamplingTable tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SamplingTableUDO);
                (tempUdo as UIUDOBean).LoadFromForm(OpenForm, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                };
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                OpenForm.Freeze(false);
                Memory.ReleaseComObject(OpenForm);
            }
        }

        /// <summary>
        /// After a record is loaded, lets the UDO adjust the form, then switches to OK mode so the
        /// form shows no pending changes; view mode is left as it is.
        /// </summary>
        [Trace]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form OpenForm = businessObjectInfo.CurrentForm;

            try
            {
                OpenForm.Freeze(true);
                ISamplingTable tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SamplingTableUDO);
                (tempUdo as UIUDOBean).LoadFromForm(OpenForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(OpenForm);
                if (OpenForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    OpenForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                OpenForm.Freeze(false);
                Memory.ReleaseComObject(OpenForm);
            }
        }

        [Trace]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx equals this exact string reach the handlers
            // above; it matches the string in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
