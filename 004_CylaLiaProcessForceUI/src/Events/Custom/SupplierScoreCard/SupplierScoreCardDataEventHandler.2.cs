/*
 * Handles data events of the supplier score card form. Before add, update and delete, it rebuilds
 * a score card document from the form and lets that document check or adjust the form, reporting a
 * refusal through SetBubbleEvent(false, ...) with translated text. After add, update and load, it
 * refreshes the form through the summary and details queries. The update pair shares state:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so the after handler relies on the before handler having run
 * first. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.API.UDO.Summary;
using CylaLia.ProcessForce.API.UDO.Summary.Queries;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Takes no arguments; all setup is left to the base ApplicationDataEvent.
        /// </summary>
        public SupplierScoreCardDataEventHandler(
        ) : base()
        {

        }

        /// <summary>
        /// Builds a score card from the form's current data and asks it to prepare the form for
        /// adding. A false result is reported with the document's ErrorDescription. Any exception
        /// is reported with its message and also registered with ExceptionHandler.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while the document writes to it. The
                    // finally block always unfreezes it before releasing the COM reference, so
                    // neither an early return nor an error leaves the form frozen.
                    form.Freeze(true);

                    ISupplierScoreCard scoreCard = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                    // The second argument is true here and in every other LoadFromForm call in
                    // this class.
                    scoreCard.LoadFromForm(form, true);

                    if (!scoreCard.LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", scoreCard.ErrorDescription));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message,true, ex);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            { throw; }


        }

        /// <summary>
        /// Only refreshes the summary and details; any exception from that call propagates
        /// unchanged to the caller.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch
            { throw; }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Kept in fields rather than locals because OnFormDataUpdateAfter reads
                    // tempForm and tempUdo. The form is neither frozen nor released here, so the
                    // reference is still usable in that later call.
                    tempForm = businessObjectInfo.CurrentForm;

                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                    tempUdo.LoadFromForm(tempForm, true);

                    // On failure the method simply ends after reporting. Exceptions are reported
                    // as in the add handler, but nothing is returned early because no steps
                    // follow.
                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true,ex);
                }
            }
            catch { throw; }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Writes the document prepared in the before handler back to the form, then
                    // refreshes the queries. If either step throws, tempForm is unfrozen, the
                    // error is shown on the status bar and registered, and execution continues to
                    // the mode update below.
                    tempUdo.LoadToForm(tempForm);

                    SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true,ex);
                }
                // Runs whether or not the block above succeeded. The mode change and the Load
                // value happen only when the platform reports ActionSuccess.
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    if (businessObjectInfo.ActionSuccess)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item throws when this form has no Load user data source. The catch
                            // then adds it as a short number of size 5 and sets the same value, so
                            // later updates find it through Item.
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
            catch { throw; }
        }

        /// <summary>
        /// Blocks deletion when the score card built from the form reports CanDelete as false,
        /// using a fixed message with no details. Errors are reported as in the add handler, and
        /// the form is unfrozen and released in finally.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ISupplierScoreCard scoreCard = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                    scoreCard.LoadFromForm(form, true);

                    if (!scoreCard.CanDelete())
                    {
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            { throw; }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form, lets it adjust the form through
        /// LoadToFormAfterLoad, and refreshes the queries.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                // Created outside the inner try, so a failure in form access or document creation
                // reaches the rethrowing outer catch. Errors after that point are only shown on
                // the status bar and registered.
                ISupplierScoreCard scoreCard = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard); 
                try
                {
                    form.Freeze(true);
                    scoreCard.LoadFromForm(form, true);
                    scoreCard.LoadToFormAfterLoad(form);

                    SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);


                    // A form in view mode keeps that mode; a form in any other mode is set to OK
                    // mode after loading.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }

                    return;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            { throw; }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Handles the event only for forms whose FormTypeEx is exactly "DORBEFEN_OIOP_CODE";
                // every other form is ignored.
                bool returnValue = businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
                return returnValue;
            }
            catch
            {
                throw;
            }
        }
    }
}
