/*
 * Hooks SAP Business One form data events (add, update, delete and load) for a supplier score card
 * document, and checks or refreshes the form through a score card UDO built by UdoFactoryClass.
 * Each before-event copies the form into a fresh UDO and cancels the action through SetBubbleEvent
 * when the UDO rejects it. After-events write UDO data back and rerun the summary and detail
 * queries of SupplierScoreCardEventHandler. An update spans two calls that share the tempForm and
 * tempUdo fields: OnFormDataUpdateBefore fills them and OnFormDataUpdateAfter reads them, so the
 * before-call must run first.
 */
using System;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        public SupplierScoreCardDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraw while the UDO reads the form, and the finally block
                    // always unfreezes it, so a failure cannot leave the form frozen.
                    form.Freeze(true);
                    ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OSC);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // A false result cancels the add and puts the UDO's ErrorDescription into the
                    // translated message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add, so a partly read form is not saved, and
                    // the error is logged.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised outside the inner try reach this point, such as from
                // reading CurrentForm or from the finally block, and they are rethrown unchanged.
                throw;
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Refreshes the summary and details after the insert, without freezing the form.
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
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
                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // reuses this form and UDO. The form is neither frozen nor released here, so it
                // stays usable there.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OSC);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the UDO state captured before the update back to the form and then reruns the
            // queries. A failure is only shown and logged, not rethrown, so the mode step below
            // still runs.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                // Unfreezes the stored form in case the failure left it frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            var form = businessObjectInfo.CurrentForm;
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
                        // Item throws when the data source does not exist yet. The catch then
                        // creates it as a short number of size 5 and repeats the assignment.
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
                // There is no catch here, so errors from this block propagate after the form is
                // unfrozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISupplierScoreCard tempUDO = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OSC);
                    (tempUDO as UIUDOBean).LoadFromForm(form, true);
                    // Deletion is refused when the UDO built from the form reports that CanDelete
                    // is false. No exception is involved, so the translated message is the only
                    // explanation the user gets.
                    if (!tempUDO.CanDelete())
                        SetBubbleEvent(false,
                            Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));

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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OSC);
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);
                    // A loaded record moves to OK mode, except that view mode is kept.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors go to the status bar instead of cancelling anything, since this
                    // runs after the load.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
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
                // Every handler above runs only for forms whose FormTypeEx equals this exact
                // string, and the comparison is case-sensitive.
                var handleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
                return handleEvent;
            }
            catch (Exception ex)
            {
                throw;
            }

        }
    }
}
