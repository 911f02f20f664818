/*
 * Validates and refreshes a supplier score card form around SAP Business One data events. Each
 * before-handler builds a new score card document through UdoFactoryClass, fills it from the form
 * and runs a check. A failed check or an exception calls SetBubbleEvent(false, …) with a
 * translated message. The after-handlers rerun the summary and details queries through
 * SupplierScoreCardEventHandler. OnFormDataUpdateBefore stores tempForm and tempUdo in class
 * members that OnFormDataUpdateAfter reads back, so those two handlers depend on running in that
 * order.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Interfaces;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.Database.SQLs;
using CylaLia.ProcessForce.UI.Events.DataEvents;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {

        public SupplierScoreCardDataEventHandler()
        {

        }
        /// <summary>
        /// Runs before an add: it copies the form into a new score card document and lets
        /// LoadToFormBeforeAdd decide whether the add may continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)

        {
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // The form is frozen while the document reads and writes it, and the finally
                    // block unfreezes it even when an exception is thrown.
                    tempForm.Freeze(true);
                    ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoSupplierScoreCard);

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    // A false result means the document rejected the add, and its ErrorDescription
                    // goes into the translated message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also stops the add, so a half-checked document is never saved.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reruns the summary and details queries after a successful add so that the form shows
            // the new data.
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are class members, not locals, because OnFormDataUpdateAfter reuses the
                // same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoSupplierScoreCard);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // LoadToFormBeforeUpdate plays the same role for updates that LoadToFormBeforeAdd
                // plays for adds.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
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
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                // Unfreezes the stored form so that a failure here does not leave the UI locked.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);


                // The form is switched to OK mode and the "Load" value is set only when the update
                // actually succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws if the "Load" user data source does not exist yet, and the
                        // catch then creates it as a short number of length 5 before setting the
                        // same value.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The delete check needs the form's current data, so the document is filled from
                // the form before CanDelete runs.
                tempForm.Freeze(true);
                ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoSupplierScoreCard);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When CanDelete returns false, the bubble event is cancelled with a message that
                // has no extra detail.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The document is created before the try block, so a failure in UdoFactoryClass skips
            // the finally block and the form is never frozen.
            ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoSupplierScoreCard);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);


                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);

                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);
                // A form in view mode keeps that mode, while any other mode is reset to OK after
                // loading.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form is released after it is unfrozen because the finally block is the last
                // place that uses it.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx is "DORBEFEN_OIOP_CODE" are handled, and every other form's
        /// data events are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive.
            var tester = businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
            return tester;
        }
    }
}
