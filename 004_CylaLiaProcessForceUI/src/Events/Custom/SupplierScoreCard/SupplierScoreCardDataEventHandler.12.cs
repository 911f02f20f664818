/*
 * Checks a supplier score card form's header data before it is added, updated or deleted, and
 * refreshes the form after it is added, updated or loaded. Each handler gets a fresh score card
 * object from the factory and fills it from the form with LoadFromForm. It then uses that object's
 * check or reload method. Returning false or throwing in a Before handler calls
 * SetBubbleEvent(false, message), which cancels the operation and shows the translated reason.
 * Update is split across two calls: the Before handler stores the form and object in the tempForm
 * and tempUdo fields, and the After handler reuses them.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    internal partial class SupplierScoreCardDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// The form is frozen for the whole check, and the finally block unfreezes it and releases
        /// the COM reference, also on the early return.
        /// </summary>
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                    (udo as UIUDOBean).LoadFromForm(frm, true);
                    // A false result means the score card failed its add check, so the add is
                    // cancelled with the object's own ErrorDescription.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                        return;
                    }
                }
#pragma warning disable 0168
                catch (Exception ex)
#pragma warning restore 0168
                {
                    // Any exception also cancels the add, so a failed check never lets the record
                    // through.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, showError: true, exception: ex);
                }
                finally
                {
                    frm.Freeze(false);
                    Memory.ReleaseComObject(frm);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// After a successful add, the summary and detail queries run again so the form shows the
        /// stored data.
        /// </summary>
        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Must run before OnFormDataUpdateAfter, which reads tempForm and tempUdo back; unlike the
        /// add and delete handlers, it neither freezes nor releases the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
                        try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update with the object's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    return;
                }
            }
#pragma warning disable 0168
            catch (Exception ex)
#pragma warning restore 0168
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, showError: true, exception: ex);
            }
        }

        /// <summary>
        /// Reloads the object kept by the Before handler back onto the form, then refreshes the
        /// queries, and afterwards resets the form state.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                // The catch unfreezes the form and reports the error but does not rethrow, so the
                // mode reset below still runs.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);

                ExceptionHandler.RegisterError(ex.Message, showError: true, exception: ex);
            }

            // This block runs whether or not the reload above succeeded.
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);

                // Only a successful update switches the form to OK mode and sets the "Load" user
                // data source.
                if (businessObjectInfo.ActionSuccess)
                {
                    frm.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when the form has no "Load" data source yet.
                        frm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        // The missing data source is created as a short number of size 5, then the
                        // value is set again.
                        frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        frm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Deletion is blocked either when CanDelete returns false or when building the object
        /// throws; both paths cancel the event.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                    (udo as UIUDOBean).LoadFromForm(frm, true);
                    // The refusal message carries no detail from the object, unlike the add and
                    // update errors.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
                        return;
                    }
                }
#pragma warning disable 0168
                catch (Exception ex)
#pragma warning restore 0168
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, showError: true, exception: ex);
                }
                finally
                {
                    frm.Freeze(false);
                    Memory.ReleaseComObject(frm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// After a record loads, it is read into a new object, the form gets the object's
        /// after-load values, and the queries run again.
        /// </summary>
        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                ISupplierScoreCard thisEntry = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                try
                {
                    frm.Freeze(true);
                    (thisEntry as UIUDOBean).LoadFromForm(frm, true);
                    (thisEntry as UIUDOBean).LoadToFormAfterLoad(frm);
                    SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(frm);
                    // Loading can leave the form in another mode, so any mode but view is set to
                    // OK mode; view mode is kept.
                    if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        frm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
#pragma warning disable 0168
                catch (Exception ex)
#pragma warning restore 0168
                {
                    // Load errors are only shown and logged, since an after-event has nothing to
                    // cancel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, showError: true, exception: ex);
                }
                finally
                {
                    frm.Freeze(false);
                    Memory.ReleaseComObject(frm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_OIOP_CODE" are handled; every other data event passes
                // through untouched.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
