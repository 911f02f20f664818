/*
 * Validates and refreshes supplier scorecard records around SAP Business One form data events for
 * forms of type "DORBEFEN_OIOP_CODE". Before an add, update or delete, each handler builds a new
 * supplier scorecard document from the factory and fills it from the form. It then cancels the
 * event with a translated message when the document's check fails or an exception occurs. After an
 * add, an update or a load, the summary and details queries from SupplierScoreCardEventHandler are
 * rerun on the form. An update spans two calls: the before handler stores the form and document in
 * tempForm and tempUdo, and the after handler reuses them, so it relies on the before handler
 * having run for the same update.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    internal partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        public SupplierScoreCardDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false and puts the document's
        /// ErrorDescription into the translated message; any exception also cancels the add and is
        /// logged to file.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the document reads and writes the form; the
                // finally block unfreezes it and releases the COM reference even when the add is
                // cancelled.
                form.Freeze(true);
                ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, logToFile: true, ex: ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs once the add has completed and refreshes the query results shown on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals so that OnFormDataUpdateAfter can
                // write the same prepared document back to the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, logToFile: true, ex: ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // First writes the document prepared before the update back onto the stored form and
            // reruns the queries. An error here is shown on the status bar and logged, but it does
            // not stop the mode reset below.
            Form form;
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, logToFile: true, ex: e);
            }
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only a successful update switches the form to OK mode and sets the "Load" user
                // data source to "4".
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        // Item throws when the "Load" user data source does not exist yet, so it
                        // is created as a short number of size 5 and then set.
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                // A false CanDelete blocks the deletion with its own message, which differs from
                // the generic delete error used for exceptions.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, logToFile: true, ex: ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
            try
            {
                currentForm.Freeze(true);
                ((UIUDOBean)udo).LoadFromForm(currentForm, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(currentForm);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(currentForm);
                // A form already in view mode keeps that mode; any other mode becomes OK mode
                // after the load.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, logToFile: true, ex: ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OIOP_CODE" are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
