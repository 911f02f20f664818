/*
 * Runs validation and form updates for the test property group form when its data is added,
 * updated, deleted or loaded. Each handler freezes the form where shown, builds an
 * ITestPropertyGroup document through UdoFactoryClass, fills it from the form and then calls a
 * UIUDOBean step. In the before-events, a false result or an exception cancels the action through
 * SetBubbleEvent(false, message). The update pair shares the tempForm and tempUdo fields, so
 * OnFormDataUpdateAfter works on whatever the latest OnFormDataUpdateBefore on this instance
 * stored.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler() { }
        /// <summary>
        /// A false result from LoadToFormBeforeAdd, or any exception, cancels the add with the
        /// translated AddError message carrying the document's ErrorDescription or the exception
        /// text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // The result is cast to both ITestPropertyGroup and UIUDOBean, so the factory
                // object must implement both; otherwise the InvalidCastException goes to the catch
                // and the add is cancelled.
                ITestPropertyGroup tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                // Besides cancelling the event, the exception is registered with ExceptionHandler
                // together with its message.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing in finally keeps the form responsive even when loading or validation
                // threw, and only then is the COM reference released.
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Unlike the other handlers, this stores the form and document in fields instead of
        /// locals, so the after-update step can reuse the same document, and it does not freeze the
        /// form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            // This reloads the form from the document kept by the last update-before call; if that
            // call never assigned tempUdo, LoadToForm is called on whatever the field holds.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                // The update has already happened at this point, so a failure is only shown on the
                // status bar and nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestPropertyGroup tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // A document that refuses deletion cancels the delete with a message that takes no
                // extra argument.
                if (!tempUdo.CanDelete())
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
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestPropertyGroup tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(tempForm);
                // A freshly loaded form is set to OK mode, meaning no pending changes, unless it
                // is in view mode, which is left unchanged.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // As in the after-update handler, load errors are only shown on the status bar and
                // are not registered with ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Only events from forms of type DORBEFEN_TestPrpGrp are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive, so only the exact type string
            // "DORBEFEN_TestPrpGrp" returns true.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
