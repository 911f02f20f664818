/*
 * Handles SAP Business One form data events for the acceptance quality limit screen by creating a
 * fresh document object for each event, filling it from the form and letting it write values back
 * or veto the action. On add and delete, a failed check or an exception cancels the action through
 * SetBubbleEvent with a translated message, and the error is logged. Update is split across two
 * calls that share the tempForm and tempUdo fields: the before handler fills them, and the after
 * handler reloads the screen from them and then releases the form. HandleEvent restricts every
 * handler to forms whose extended type equals the key in the EnableEvent attribute.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms.SAPFormCreationPackages;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.DI.Database.ApplicationSystemTables;
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DBTables;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Utils;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    partial class AcceptanceQualityLimitDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public AcceptanceQualityLimitDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while values are read and written
                    // back, and the finally block unfreezes it on every path, including when the
                    // add is cancelled.
                    form.Freeze(true);
                    IAcceptanceQualityLimit udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    // A false result means the document rejected the data; its ErrorDescription
                    // goes into the message and the add is cancelled.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while reading or checking the form also cancels the add, so
                    // nothing is saved after a partial load, and the error is registered for
                    // logging.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The form is unfrozen before its COM reference is released, because the
                    // handler does not touch the form again afterwards.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace intact.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Form and object are kept in fields rather than locals because the
                    // after-update handler reloads the screen from them; the form is therefore
                    // released here only when the update is cancelled and that handler does not run.
                    tempForm = businessObjectInfo.CurrentForm;
                    // The object is created per update and kept in a field so that the after
                    // handler works on the same instance that was checked here.
                    tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit) as IAcceptanceQualityLimit;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempForm and tempUdo for this same update;
        /// neither field is checked for null here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // The update has already been saved at this point, so a reload failure is
                    // shown on the status bar instead of cancelling through SetBubbleEvent.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Releasing in finally covers both success and failure, so a form whose update
                    // went through is released here.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IAcceptanceQualityLimit udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    // CanDelete alone decides whether the record may go; a false result cancels
                    // the delete with a fixed message that carries no detail from the object.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (Exception ex)
                {
                    // The delete error message carries the exception text, unlike the refusal
                    // message above, so the two cases can be told apart.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A new object is built on each load, so nothing from an earlier record
                    // carries over between loads.
                    IAcceptanceQualityLimit udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // After the values are written back, the form is set to OK mode so the loaded
                    // record does not appear changed; a form in view mode is left as it is so it
                    // stays read-only.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Loading has already happened, so errors are shown on the status bar and
                    // logged instead of being turned into a cancelled event.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // An exact, case-sensitive match on the same key as the EnableEvent attribute; for
                // any other form type the result is false.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
