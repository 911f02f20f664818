/*
 * Runs the test protocol group document's own checks and form updates around add, update, delete
 * and load on forms whose type is DORBEFEN_TestPrclGrp. Each handler builds a fresh document from
 * the factory and fills it from the current form. It then asks the document to validate or adjust
 * the form, and cancels the action with a translated message when the document refuses or an
 * exception is thrown. Update is split across two events that share the tempForm and tempUdo
 * fields, so the after-event depends on the before-event having run for the same form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ObjectHandlers.Forms.Filters;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CostAccounting;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPlanGroup;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// A false result from LoadToFormBeforeAdd cancels the add through SetBubbleEvent(false,
        /// ...). The message shown includes the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen so redraws wait until the document has changed it. The
                // finally block unfreezes it on every path, thrown exceptions included.
                form.Freeze(true);

                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrclGrp);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An unexpected exception also cancels the add, and it is registered as well as
                // shown to the user.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields rather than locals because
                // OnFormDataUpdateAfter writes this same document back after the save.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrclGrp);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result cancels the update, using the document's ErrorDescription in the
                // message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Pushes the document held since the before-event back onto the saved form.
            // Freeze(false) is called on both the success and failure paths because this handler
            // has no finally block.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // Here the failure goes to the status bar only and SetBubbleEvent is not called.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrclGrp);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete returns false, the deletion is blocked with a fixed message that
                // carries no detail from the document.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }                
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {             
                form.Freeze(true);
              
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrclGrp);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);                
                // Any mode other than view is reset to OK after loading, so the values just loaded
                // are not treated as pending edits. View mode is left alone so the form stays
                // read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }                
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx is exactly this string reach the handlers above, since
            // == on strings compares case-sensitively.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
