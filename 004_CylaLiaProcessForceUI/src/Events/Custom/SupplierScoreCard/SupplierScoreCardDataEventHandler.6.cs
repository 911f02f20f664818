/*
 * Handles SAP Business One data events for the supplier score card form. Before add, update and
 * delete, it rebuilds a score card object from the form and lets that object check or adjust the
 * data; after add, update and load, it refreshes the form through
 * SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries. HandleEvent limits the handler to
 * forms whose FormTypeEx is "DORBEFEN_OIOP_CODE". The update pair shares state:
 * OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reads them, so the before event must run first. Errors in before events
 * clear the bubble flag with a translated message, errors in after events go to the status bar,
 * and both kinds are registered with ExceptionHandler.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    using System;

    using SAPbouiCOM;

    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Events.Args;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;

    [EnableEvent("DORBEFEN_SupplierSC")]
    internal partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        public SupplierScoreCardDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a new score card from the form's current values and asks LoadToFormBeforeAdd to
        /// prepare the form; a false result stops the add and puts the object's ErrorDescription in
        /// the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the object writes to the form; the finally block
                // unfreezes and releases the COM reference even after the early return or an
                // exception.
                form.Freeze(true);

                ISupplierScoreCard supplierScoreCard = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_SSC);
                (supplierScoreCard as UIUDOBean).LoadFromForm(form, true);
                if (!(supplierScoreCard as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", supplierScoreCard.ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Refreshes the summary and detail data through the shared query helper once the add
            // has been processed.
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter reuses this form
                // and object; the form is neither frozen nor released here, since it is still
                // needed after the update.
                tempForm = businessObjectInfo.CurrentForm;
                this .tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_SSC);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // object's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    return;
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
            Form form;
            // Writes the object held since the before-update event back to the form, then reruns
            // the summary and details queries; errors are only reported to the status bar because
            // the update has already gone through.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                // Makes sure tempForm is not left frozen after the failed write.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // Update Load parameter
            form = businessObjectInfo.CurrentForm;
            try
            {
                // The mode and the 'Load' value are set only when ActionSuccess is true; after a
                // failed update the form keeps its current mode.
                form.Freeze(true);

                // Check if the update was successfull
                if (businessObjectInfo.ActionSuccess)
                {
                    // Simply use OK mode
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    // Item throws when the form has no 'Load' user data source, so the catch adds
                    // it as a short number of size 5 and then stores the same "4".
                    try
                    {
                        // Set the 'Load' userdatasource value (if it exists)
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        // Create the 'Load' userdatasource
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        // Set the userdatasource Value to 4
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
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                
                ISupplierScoreCard supplierScoreCard = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_SSC);
                (supplierScoreCard as UIUDOBean).LoadFromForm(form, true);
                // CanDelete decides from the values loaded from the form; when it returns false
                // the delete is stopped with a fixed translated message that carries no error
                // detail.
                if (!supplierScoreCard.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
                    return;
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Created before the try block, so a failure in the factory is not caught here and the
            // finally block does not run for it.
            ISupplierScoreCard supplierScoreCard = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_SSC);
            try
            {
                form.Freeze(true);
                (supplierScoreCard as UIUDOBean).LoadFromForm(form, true);
                (supplierScoreCard as UIUDOBean).LoadToFormAfterLoad(form);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);
                // View mode is kept so a read-only form stays read-only; any other mode is reset
                // to OK so the freshly loaded record shows as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive string comparison; forms of any other type get no handling
            // from this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
