/*
 * Keeps forms of type DORBEFEN_TestPrclGrp in step with a test protocol group object around add,
 * update, delete and load. Each handler gets a new object from UdoFactoryClass and fills it from
 * the form with LoadFromForm. It then either writes values back to the form or asks the object
 * whether it may be deleted. Failures before add, update or delete stop the action through
 * SetBubbleEvent with a translated message, while failures after load or update are only shown on
 * the status bar. Update is split over two calls that share the object and form held in fields, so
 * the before handler must run first.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using NLog;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using ObjectType = CylaLia.ProcessForce.API.Core.ObjectTypes;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// FORM_DATA_ADD - BEFORE ACTION 
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            var formTmp = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the object reads and rewrites form values, and the
                // finally block unfreezes the form even after an exception.
                formTmp.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectType.DORBEFEN_TestPrclGrp);
                ((UIUDOBean)tempUdo).LoadFromForm(formTmp, true);
                // LoadToFormBeforeAdd returns false when the object rejects the data; its
                // ErrorDescription becomes the message and the add is stopped.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(formTmp))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also stops the add, and is registered together with its message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                formTmp.Freeze(false);
            }
        }

        /// <summary>
        /// FORM_DATA_ADD - AFTER ACTION 
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// FORM_DATA_UPDATE - BEFORE ACTION 
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // Fields are used instead of locals so OnFormDataUpdateAfter can write this same
            // object back into this same form once the update is done.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectType.DORBEFEN_TestPrclGrp);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // A false result stops the update, with the object's ErrorDescription as the
                // message.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }

            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// FORM_DATA_UPDATE - AFTER ACTION 
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // With no finally block, the form is unfrozen on both the success and the error
                // path.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // Errors at this point come after the update, so they are only shown on the status
                // bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// FORM_DATA_DELETE - BEFORE ACTION 
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formTmp = businessObjectInfo.CurrentForm;
            try
            {
                formTmp.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectType.DORBEFEN_TestPrclGrp);
                ((UIUDOBean)udo).LoadFromForm(formTmp, true);
                // When CanDelete returns false, the delete is stopped with a fixed message that
                // carries no error detail.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                formTmp.Freeze(false);
            }
        }

        /// <summary>
        /// FORM_DATA_LOAD - AFTER ACTION 
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formTmp = businessObjectInfo.CurrentForm;
            try
            {
                formTmp.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectType.DORBEFEN_TestPrclGrp);
                ((UIUDOBean)tempUdo).LoadFromForm(formTmp, true);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(formTmp);
                // After values are written back, the form is set to OK mode unless it is in view
                // mode, which is left unchanged.
                if (formTmp.Mode != BoFormMode.fm_VIEW_MODE)
                    formTmp.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // The load has already happened, so errors are shown on the status bar and
                // registered rather than used to stop the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                formTmp.Freeze(false);
            }

        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_TestPrclGrp reach the handlers below.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
    }
}
