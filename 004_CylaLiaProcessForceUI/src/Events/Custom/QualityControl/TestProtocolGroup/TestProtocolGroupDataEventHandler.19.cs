/*
 * Validates and refreshes test protocol group forms by handling SAP Business One form data events
 * for the "DORBEFEN_TestPrclGrp" form type. Before an add, update or delete, it builds a new test
 * protocol group document from the form's current values and cancels the event with a translated
 * message if validation fails or an exception is thrown. After a load, it lets the document adjust
 * the form. The update is split across two events that share the fields tempForm and tempUdo, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    using System;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;

    [EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Asks the document built from the form to prepare the form for adding; a false result
        /// cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while values are read and written
                    // back.
                    form.Freeze(true);
                    ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
                catch (Exception e)
                {
                    // An exception here cancels the add instead of propagating, and the error is
                    // also registered with ExceptionHandler.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Sits in finally so the form is unfrozen whether validation succeeded, failed
                    // or threw.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing needs to happen after an add, so exceptions are simply rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals because OnFormDataUpdateAfter writes this
                // same document back to this same form.
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm, true);
                if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Writes back the document prepared in OnFormDataUpdateBefore and then unfreezes the form.
        /// Failures go to the status bar rather than through SetBubbleEvent, so the already saved
        /// update is not cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // Repeated here so the form is not left frozen when LoadToForm throws.
                this.tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    // A document that reports it cannot be deleted cancels the deletion with a
                    // fixed message and no detail.
                    if (!udo.CanDelete())
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Resetting to OK mode keeps the values written by LoadToFormAfterLoad from
                    // marking the loaded record as changed. A form in view mode keeps view mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // A load cannot be cancelled, so errors are shown in the status bar and
                    // registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Restricts this handler to the form type named in the EnableEvent attribute;
                // other forms' events are left alone.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
