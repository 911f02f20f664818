/*
 * Runs the add, update, delete and load data events for forms of type "DORBEFEN_TestPrclGrp" by
 * handing the form to a test protocol group object from the factory. Each handler creates a fresh
 * object, fills it from the form with LoadFromForm, then asks it to check or rewrite the form. In
 * the before-events, a false result or an exception cancels the operation through SetBubbleEvent
 * with a translated message, and exceptions are also registered. Updates are split in two:
 * OnFormDataUpdateBefore stores the form and the object in fields, and OnFormDataUpdateAfter reads
 * them back, so the before-event must run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Shared state for an update: set only in OnFormDataUpdateBefore and read in
        /// OnFormDataUpdateAfter, where the same object writes its values back to the form.
        /// </summary>
        private SAPbouiCOM.Form tempForm;
        private ITestProtocolGroup tempUdo;

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the object reads and writes
                    // fields; the finally block unfreezes it even when an exception is caught.
                    form.Freeze(true);
                    ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                    udo.LoadFromForm(form, true);
                    // When LoadToFormBeforeAdd returns false, the add is cancelled and the
                    // object's ErrorDescription is placed in the translated message.
                    if (!udo.LoadToFormBeforeAdd(form))
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));

                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add, so a failed check never lets the record
                    // through.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Nothing is done after an add; the try block is empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch { throw; }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    // Kept in a field instead of a local so the after-update handler can reuse
                    // this object rather than build a new one.
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);

                    tempUdo.LoadFromForm(tempForm, true);

                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

            }
            catch { throw; }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Writes the values held by the object from the before-update step back onto
                    // the form once the update has finished.
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // The update has already happened at this point, so errors are only shown on
                    // the status bar and nothing is cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);

                    udo.LoadFromForm(form, true);
                    // A false result from CanDelete cancels the deletion with a fixed message that
                    // carries no error detail from the object.
                    if (!udo.CanDelete())
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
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
            catch { throw; }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                    udo.LoadFromForm(form, true);
                    udo.LoadToFormAfterLoad(form);
                    // After LoadToFormAfterLoad writes to the form, the mode is set to OK unless
                    // the form is in view mode, so the loaded record is not left marked as edited.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are only shown and registered; the load itself is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only this exact form type, compared case-sensitively, is handled by this class.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp");
            }
            catch { throw; }
        }
    }
}
