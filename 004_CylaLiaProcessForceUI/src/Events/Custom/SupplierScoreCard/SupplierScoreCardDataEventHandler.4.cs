/*
 * Handles the data events of the supplier score card form. Before an add, update or delete, it
 * builds a supplier score card document from the form and cancels the action when the document's
 * check fails. After an add, update or load, it reruns the summary and details queries. Each
 * handler creates its document through the factory, fills it with LoadFromForm and then calls the
 * matching LoadToForm or CanDelete step. The update pair shares tempForm and tempUdo, so
 * OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first for the same update.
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

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        public SupplierScoreCardDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the add is saved. When LoadToFormBeforeAdd returns false, the message
        /// carries the document's ErrorDescription and bubbling is turned off, so the add does not
        /// go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it.
                // The finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);

                ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                
                ((UIUDOBean) udo).LoadFromForm(form, true);
                if (!((UIUDOBean) udo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, with the exception message in place of the
                // document's error text.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After an add only the queries run, with no mode or data source change as in the update
        /// path.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter writes this same
                // document back to this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);

                ((UIUDOBean) tempUdo).LoadFromForm(tempForm, true);
                // A false result cancels the update, and the message shows the error description
                // that the document recorded.
                if (!((UIUDOBean) tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        ((IUDOBean) tempUdo).ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Has two separate steps. The first writes tempUdo back to tempForm and reruns the
        /// queries. The second sets the mode and the Load data source. A failure in the first step
        /// is shown on the status bar and registered, but the second step still runs.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean) tempUdo).LoadToForm(tempForm);

                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);

                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }


            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The mode and data source change only when the update actually succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    // OK mode marks the just-saved record as unchanged.
                    form.Mode = BoFormMode.fm_OK_MODE;

                    try
                    {
                        // The catch covers a form that has no Load user data source yet. It adds
                        // one as a short number of length 5 and then sets the same value. After
                        // that first time, the source exists and the try path succeeds.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        ((SAPbouiCOM.IUserDataSources) form.DataSources.UserDataSources).Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Before a delete, the form data is loaded into a document and CanDelete decides. A false
        /// result cancels the delete with a fixed message that carries no detail.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);

                ((UIUDOBean)udo).LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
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
        /// <summary>
        /// After a record loads, the document fills the form through LoadToFormAfterLoad and the
        /// summary and details queries run again.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
            try
            {
                form.Freeze(true);
                ((UIUDOBean) udo).LoadFromForm(form, true);
                ((UIUDOBean) udo).LoadToFormAfterLoad(form);

                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);
                // A form in view mode keeps that mode, so it stays read-only. Any other mode
                // becomes OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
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
        /// Only forms of type "DORBEFEN_OIOP_CODE" reach the handlers in this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses exact, case-sensitive string equality on FormTypeEx.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
