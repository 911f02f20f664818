/*
 * Handles business-object data events for forms whose FormTypeEx is "DORBEFEN_TestPrpGrp". Each
 * handler builds a new test property group object from the factory, fills it from the form with
 * LoadFromForm, and then runs the step for that event. In the before-events, a failed step or an
 * exception cancels the event through SetBubbleEvent(false) with a translated message. Update is
 * the one two-step flow: OnFormDataUpdateBefore stores the form and object in members, and
 * OnFormDataUpdateAfter then reads them back, so it depends on the before-event having run first
 * on the same instance.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PackingOrder.ValueObjects;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.API.Documents.Resources.ResourcePreparation;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.DataLayer;
using CylaLia.ProcessForce.DataLayer.ConfigurationProvider;
using CylaLia.ProcessForce.DataLayer.ProductionOrders;
using CylaLia.ProcessForce.DataLayer.UDOs;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.UI.Services;
using CylaLia.ProcessForce.UI.Tools;
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before a new record is added and cancels the add if the object rejects the form
        /// data.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the object reads from and writes to
                // it; the finally block always unfreezes it, even after an exception.
                tempForm.Freeze(true);
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false return means the object rejected the data; its ErrorDescription becomes
                // part of the message shown when the add is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add and is passed to the error handler, so a
                // failure never lets the record through.
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // The COM reference to the form is released only after it has been unfrozen,
                // because Freeze(false) still needs that reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Cancels the update in the same way as the add path, but keeps the form and object for
        /// the after-event.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assignments go to members, not locals, because OnFormDataUpdateAfter
                // reuses exactly this form and object.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// If no update-before ran on this instance, tempUdo is null, the cast yields null, and the
        /// resulting exception is only shown on the status bar.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                // At this point the error is only reported on the status bar, not used to cancel
                // anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When CanDelete returns false, the delete is cancelled with a fixed translated
                // message that adds no detail.
                if (!tempUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }

                // Returning here still runs the finally block, so the form is unfrozen.
                return;
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // After a load, any form not in view mode is put into OK mode, so the freshly
                // loaded values count as unchanged; view mode is left as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally { tempForm.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The framework dispatches events to this handler only when this returns true, which
            // happens only for the one form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
