/*
 * Handles the add, update, delete and load data events for Test Property Group forms. Each handler
 * builds a document business object of type QualityControlTestPropertyOPQC through the factory and
 * fills it from the current form. It then asks that object to validate the data or to write values
 * back to the form. Validation failures and caught exceptions cancel the event through
 * SetBubbleEvent with a translated message. An update spans two calls: OnFormDataUpdateBefore
 * stores the form and object in the fields tempForm and tempUdo, and OnFormDataUpdateAfter reuses
 * whatever they last held.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;

using PostSharp;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler() : base()
        {
        }
        /// <summary>
        /// Before an add, the form's data is loaded into a new business object and handed to
        /// LoadToFormBeforeAdd. A false result cancels the add and shows the object's
        /// ErrorDescription. The form stays frozen during this work and is unfrozen in the finally
        /// block.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            API.Documents.QualityControl.TestPropertyGroup.ITestPropertyGroup documentBo = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freeze form in order to speed up the process
                    form.Freeze(true);
                    documentBo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityControlTestPropertyOPQC);
                    (documentBo as API.Core.UIUDOBean).LoadFromForm(form, true);
                    if (!(documentBo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", documentBo.ErrorDescription));
                }
                catch (Exception e)
                {
                    // Exceptions from loading or validating cancel the add instead of propagating,
                    // and are also registered with ExceptionHandler.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    // The COM reference to the form is released only after unfreezing, so the form
                    // must not be touched again in this handler.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the inner block reach the caller, such as reading
                // CurrentForm or unfreezing the form.
                throw;
            }
        }
        /// <summary>
        /// Nothing happens after an add; the empty try only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike the add handler, this neither freezes nor releases the form, because the form and
        /// business object are kept in fields for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    this.tempForm = businessObjectInfo.CurrentForm;
                    this.tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityControlTestPropertyOPQC);
                    (this.tempUdo as API.Core.UIUDOBean).LoadFromForm(this.tempForm, true);
                    // A false result from LoadToFormBeforeUpdate cancels the update with the
                    // object's error text.
                    if (!(this.tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));

                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// After the update, tempUdo is written back into tempForm. If no update-before step stored
        /// them, the null cast throws here. Errors at this point only appear on the status bar;
        /// they are neither registered nor used to cancel anything.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (this.tempUdo as API.Core.UIUDOBean).LoadToForm(this.tempForm);
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Before a delete, the business object decides through CanDelete. A false result cancels
        /// the delete with a fixed message, and exceptions cancel it with the exception text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freeze form in order to speed up the process
                    form.Freeze(true);
                    API.Documents.QualityControl.TestPropertyGroup.ITestPropertyGroup documentBo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityControlTestPropertyOPQC);
                    (documentBo as API.Core.UIUDOBean).LoadFromForm(form, true);
                    if (!documentBo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a load, the form data is read into a business object, and LoadToFormAfterLoad then
        /// writes back into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freeze form in order to speed up the process
                    form.Freeze(true);
                    API.Documents.QualityControl.TestPropertyGroup.ITestPropertyGroup documentBo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityControlTestPropertyOPQC);
                    (documentBo as API.Core.UIUDOBean).LoadFromForm(form, true);
                    (documentBo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // A form in view mode stays read-only. Any other mode is reset to OK mode, so
                    // the writes made during loading do not leave the form marked as changed.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx exactly equals this string, compared case-sensitively,
            // are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
