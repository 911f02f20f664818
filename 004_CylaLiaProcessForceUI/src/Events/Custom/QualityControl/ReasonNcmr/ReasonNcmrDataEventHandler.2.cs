/*
 * Checks and syncs a reason NCMR record with its SAP Business One form around the add, update,
 * delete and load data events. Each handler builds a document object through UdoFactoryClass and
 * copies the form into it with LoadFromForm. A Before handler cancels the event with a translated
 * message through SetBubbleEvent(false, ...) when the document's check fails or an exception is
 * thrown. Update is split across two calls that share the tempForm and tempUdo fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. After an add, and before an
 * allowed delete, four user data sources are blanked, and COM objects taken in a handler are
 * released in finally blocks.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {

        public ReasonNcmrDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Taken before the try so that the finally block can unfreeze and release it on every
            // path.
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing holds off redraws while the document reads the form; the matching
                // Freeze(false) in finally runs even when validation fails or throws.
                form.Freeze(true);
                IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                // A false result means the document rejected the data, so the add is cancelled and
                // the document's ErrorDescription goes into the message.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }

            }

            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                // The exception is logged as well as cancelling the event, so the user sees the
                // message and the error is also recorded.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // All data source objects are fetched outside the try so the finally block can release
            // each of them; they are released in the reverse order of fetching.
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var RnGrCodDs = userDataSources.Item("RnGrCodDs");
            var RnGrNamDs = userDataSources.Item("RnGrNamDs");
            var RnGrRmkDs = userDataSources.Item("RnGrRmkDs");
            var RnUseDs = userDataSources.Item("RnUseDs");
            try
            {
                form.Freeze(true);
                // After a successful add these user data sources are cleared so they no longer
                // hold values from the record just added.
                RnGrCodDs.ValueEx = "";
                RnGrNamDs.ValueEx = "";
                RnGrRmkDs.ValueEx = "";
                RnUseDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(RnUseDs);
                Memory.ReleaseComObject(RnGrRmkDs);
                Memory.ReleaseComObject(RnGrNamDs);
                Memory.ReleaseComObject(RnGrCodDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field rather than released here, because OnFormDataUpdateAfter writes
                // the document back into this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // On rejection the form is released and the field nulled, since the update is
                    // cancelled and no write-back will use it. On success it stays held until
                    // OnFormDataUpdateAfter releases it.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The check matters because the exception may be thrown before tempForm was
                // assigned, or after it was already released and nulled.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// This handler never freezes the form, yet it unfreezes it on both the success and the
        /// failure path, and it releases tempForm when done.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases and clears the shared form whether the write-back succeeded or not,
                // ending the ownership taken in OnFormDataUpdateBefore.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                // When CanDelete returns false, the delete is cancelled with a fixed message that
                // carries no detail from the document.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The user data sources are cleared only when the delete is allowed to go
                    // ahead; a refused delete leaves them as they were.
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var RnGrCodDs = userDataSources.Item("RnGrCodDs");
                    var RnGrNamDs = userDataSources.Item("RnGrNamDs");
                    var RnGrRmkDs = userDataSources.Item("RnGrRmkDs");
                    var RnUseDs = userDataSources.Item("RnUseDs");
                    try
                    {
                        RnGrCodDs.ValueEx = "";
                        RnGrNamDs.ValueEx = "";
                        RnGrRmkDs.ValueEx = "";
                        RnUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(RnUseDs);
                        Memory.ReleaseComObject(RnGrRmkDs);
                        Memory.ReleaseComObject(RnGrNamDs);
                        Memory.ReleaseComObject(RnGrCodDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }

            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A fresh document is built on each load, so no state carries over from an earlier
                // record.
                IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);

                // View mode is kept as it is. Any other mode is set to OK mode, which marks the
                // freshly loaded record as having no unsaved changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }

            catch (Exception ex)
            {
                // A load error is only shown on the status bar, because an After event has nothing
                // left to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx is exactly "DORBEFEN_ReasonNcmr" reach the handlers
        /// above; the match is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }

    }
}
