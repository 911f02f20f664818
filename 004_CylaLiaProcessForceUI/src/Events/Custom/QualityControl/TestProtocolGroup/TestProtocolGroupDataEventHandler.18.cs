/*
 * Checks and refreshes a test protocol group document on forms of type DORBEFEN_TestPrclGrp as
 * records are added, updated, deleted or loaded. Each handler creates a new document through
 * UdoFactoryClass and fills it from the form with LoadFromForm. The document then either validates
 * the operation or writes its state back to the form. When a check fails or an exception occurs,
 * SetBubbleEvent(false, ...) vetoes the event with a translated message, and exceptions also go to
 * ExceptionHandler. The two update handlers share tempForm and tempUdo, so OnFormDataUpdateBefore
 * must set them before OnFormDataUpdateAfter uses them.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrclGrp")]
    partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler() : base() { }

        /// <summary>
        /// Freezes the form while the document is filled and checked. If LoadToFormBeforeAdd
        /// returns false, the add is vetoed with the document's ErrorDescription. The finally block
        /// unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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
                // These are stored in the shared fields rather than locals so that
                // OnFormDataUpdateAfter can write the same document back to the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back to the form, so it depends
        /// on tempUdo and tempForm having been set there. An exception here vetoes nothing and only
        /// shows a status-bar message. The form is unfrozen in both branches.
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // CanDelete decides whether the group may be removed. A false result vetoes the
                // delete with a fixed message instead of an error description.
                if (!tempUdo.CanDelete())
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // After the document is reloaded into the form, any mode other than view is reset
                // to OK mode, so the freshly loaded record shows as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors cannot veto the event, so they are only shown on the status bar and
                // logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This class handles only events from forms whose type matches this exact string.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    } 
}
