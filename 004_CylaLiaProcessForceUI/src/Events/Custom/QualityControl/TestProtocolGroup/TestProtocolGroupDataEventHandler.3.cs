/*
 * Checks and syncs the Test Protocol Group form around SAP Business One data events, only for the
 * form type that HandleEvent accepts. Each handler builds a fresh test protocol group object from
 * the factory and fills it from the current form with LoadFromForm. It then lets that object check
 * or adjust the form before add, update, delete or after load. A false result or an exception
 * cancels the action through SetBubbleEvent with a translated error. Update is split across two
 * events: the before handler stores the form and object in fields, and the after handler reuses
 * them, so it depends on the before handler having run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom.UDOForms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UI;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup.CriteriaLines;
using CylaLia.ProcessForce.CustomForms.QualityControl.TestProtocolGroup;
using CylaLia.ProcessForce.Forms.SchedulingBoard;
using CylaLia.ProcessForce.Models.Logistic.Resources;
using CylaLia.ProcessForce.QualityControl.QualityCriteria;
using CylaLia.ProcessForce.QualityControl.QualityCriteria.Database;
using CylaLia.ProcessForce.QualityControl.TestProtocolGroup;
using CylaLia.ProcessForce.UI.Events.Custom.UI.FormParameters.Extended;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrclGrp")]
    class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        #region FormTemplateCommon

        /// <summary>
        /// Freezes the form, then passes it through a new object so LoadToFormBeforeAdd can
        /// validate or adjust it. If that returns false, the add is cancelled and the object's
        /// ErrorDescription goes into the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.BoUdo_TestProtocolGroup);

                (udo as UIUDOBean).LoadFromForm(businessObjectInfo.CurrentForm, true);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(businessObjectInfo.CurrentForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, and the error is logged as well as shown.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success, refusal and exception alike, so the form never stays frozen
                // after this handler.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        #region Internals

        /// <summary>
        /// Shared between the two update handlers: set in OnFormDataUpdateBefore and read in
        /// OnFormDataUpdateAfter for the same form.
        /// </summary>
        ITestProtocolGroup tempUdo;
        Form tempForm;

        #endregion Internals

        /// <summary>
        /// Unlike the add and delete handlers, this has no finally block and does not unfreeze the
        /// form here; OnFormDataUpdateAfter calls Freeze(false) later.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.BoUdo_TestProtocolGroup);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result cancels the update and shows the stored object's
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the object kept from the before handler back to the form after a successful
        /// update. Failures are only shown on the status bar and logged, since the update has
        /// already happened.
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
                // Unfreezes again on failure, because LoadToForm may throw before the earlier
                // Freeze(false) runs.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.BoUdo_TestProtocolGroup);

                (udo as UIUDOBean).LoadFromForm(businessObjectInfo.CurrentForm, true);
                // The object decides whether the record may be deleted; if not, the delete is
                // cancelled with a fixed message.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }

        }

        /// <summary>
        /// After a record loads, the object refreshes dependent form content through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.BoUdo_TestProtocolGroup);

                (udo as UIUDOBean).LoadFromForm(businessObjectInfo.CurrentForm, true);

                (udo as UIUDOBean).LoadToFormAfterLoad(businessObjectInfo.CurrentForm);
                // Sets OK mode so the freshly loaded record is not treated as changed, but leaves
                // view mode alone so a read-only form stays read-only.
                if (businessObjectInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    businessObjectInfo.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            
            }
        }

        #endregion FormTemplateCommon

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx is exactly the same name used in the class
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
