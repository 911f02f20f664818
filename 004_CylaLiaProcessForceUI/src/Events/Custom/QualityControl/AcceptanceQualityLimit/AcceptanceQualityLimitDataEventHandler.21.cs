/*
 * Runs the data events of the SAP Business One form whose type is "DORBEFEN_AccQualLmt": the
 * checks before add, update and delete, and the refresh after a load or update. Each handler asks
 * UdoFactoryClass for a new acceptance quality limit document, fills it from the form with
 * LoadFromForm, and then runs one bean step. A failed step or an exception calls
 * SetBubbleEvent(false, …) with a translated message, which cancels the action. Update is split in
 * two: OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reads them back, so the before handler must run first.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using SAPbouiCOM;

    /// <summary>
    /// The attribute holds the same form type string that HandleEvent compares against, so the two
    /// must be kept identical.
    /// </summary>
    [EnableEvent("DORBEFEN_AccQualLmt")]
    internal class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        public AcceptanceQualityLimitDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form target = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the bean reads it; the finally block
                // unfreezes and releases the COM form on every path, including after an exception.
                target.Freeze(true);
                IAcceptanceQualityLimit process = UdoFactoryClass.CreateDocument("", ObjectTypes.otAcceptanceQualityLimit);
                (process as UIUDOBean).LoadFromForm(target, true);

                // A false result cancels the add and shows the document's own ErrorDescription in
                // the translated message.
                if (!(process as UIUDOBean).LoadToFormBeforeAdd(target))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { process.ErrorDescription }));
                }
            }
            catch (System.Exception e)
            {
                // Any exception also cancels the add, with the exception text as the message, and
                // it is logged through ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message }));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                target.Freeze(false);
                Memory.ReleaseComObject(target);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var document = UdoFactoryClass.CreateDocument("", ObjectTypes.otAcceptanceQualityLimit) as IAcceptanceQualityLimit;

                // These fields carry the form and document over to OnFormDataUpdateAfter, which
                // uses them without building its own.
                tempForm = form;
                tempUdo = document;

                ((document as UIUDOBean)).LoadFromForm(form, true);

                if (!((document as UIUDOBean)).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { document.ErrorDescription }));
                    // The form is released here only when the update is cancelled; on success it
                    // stays alive for the after handler.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message }));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezing is done in both the try and the catch, so the form is unfrozen
                // whether or not LoadToForm throws.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The form stored by the before handler is released here, after the update's work
                // is done.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form target = businessObjectInfo.CurrentForm;
            try
            {
                target.Freeze(true);
                IAcceptanceQualityLimit process = UdoFactoryClass.CreateDocument("", ObjectTypes.otAcceptanceQualityLimit);
                (process as UIUDOBean).LoadFromForm(target, true);

                // When the bean refuses deletion, the event is cancelled with a fixed message that
                // gives no detail from the document.
                if (!(process as IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { e.Message }));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                target.Freeze(false);
                Memory.ReleaseComObject(target);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form target = businessObjectInfo.CurrentForm;
            try
            {
                target.Freeze(true);
                IAcceptanceQualityLimit process = UdoFactoryClass.CreateDocument("", ObjectTypes.otAcceptanceQualityLimit);
                (process as UIUDOBean).LoadFromForm(target, true);
                (process as UIUDOBean).LoadToFormAfterLoad(target);
                // Unless the form is read-only, this resets it to OK mode, so the values the bean
                // just wrote are not treated as unsaved edits.
                if (target.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    target.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                // A load error only shows on the status bar and is logged; nothing cancels the
                // load here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                target.Freeze(false);
                Memory.ReleaseComObject(target);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx matches this string reach the handlers
            // above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
