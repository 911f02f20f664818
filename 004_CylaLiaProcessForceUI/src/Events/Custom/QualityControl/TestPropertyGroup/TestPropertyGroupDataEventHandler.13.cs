/*
 * Handles data events for one form type. Before an add, update or delete, it builds a test
 * property group document through the factory, fills it from the form, and cancels the action with
 * a translated message when the document's check returns false or throws. An update spans two
 * events: the before handler stores the document and form in fields, and the after handler reuses
 * them to write the result back, so it depends on an earlier before call on the same instance.
 * After a load, it refreshes the form from a new document. HandleEvent limits all of this to forms
 * whose FormTypeEx matches exactly.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Shared between OnFormDataUpdateBefore and OnFormDataUpdateAfter; both stay null until
        /// the before handler assigns them.
        /// </summary>
        ITestPropertyGroup tempUdo = null;
        SAPbouiCOM.Form tempForm = null;

        public TestPropertyGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraw while the form is read and written; the finally block
                // unfreezes it even when an exception occurs.
                form.Freeze(true);
                var udo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.Document_Master_QualityControl_TestPropertyGroup);
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and puts the document's ErrorDescription into the
                // message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add and is registered along with the message
                // text.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // Unlike the delete and load handlers, this one releases the COM form object once
                // it has been unfrozen.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler does not freeze the form; the form and document are kept so the
                // after handler can reuse them.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.Document_Master_QualityControl_TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                // At this point the update can no longer be cancelled, so a failure is only shown
                // on the status bar.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.Document_Master_QualityControl_TestPropertyGroup);
                (udo as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, the delete is cancelled with a fixed message that
                // carries no further detail.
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.Document_Master_QualityControl_TestPropertyGroup);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // After the values are written back, any mode other than view mode is reset to OK
                // mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses an exact, case-sensitive match; any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
