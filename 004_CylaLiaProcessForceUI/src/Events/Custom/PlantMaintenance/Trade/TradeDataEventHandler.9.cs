/*
 * Runs the add, update, delete and load data events of the "DORBEFEN_Trade" form through a
 * document object created by UdoFactoryClass. Each Before handler stores the current form and a
 * new document in the shared TemporaryForm and TemporaryUdo members, freezes the form and loads
 * its values into the document. The matching After handler reuses those members, passes the
 * action's success flag to the document, then unfreezes and releases the form, so it relies on its
 * Before handler having run on the same instance. Errors in Before handlers cancel the action
 * through SetBubbleEvent, while errors in After handlers are reported through ExceptionHandler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Messages;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler() { }
        /// <summary>
        /// Reads the form into the document, then writes the document's prepared values back so
        /// they are saved with the add. On success the form is left frozen and unreleased until
        /// OnFormDataAddAfter handles it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TRADE);
                try
                {
                    // The freeze is meant to last until the After handler, which is the one that
                    // unfreezes on success.
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    // Cancels the add and passes the exception text with it; the form is unfrozen
                    // and released here because no After step will run for a cancelled action.
                    SetBubbleEvent(false, ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                // Catches only failures outside the inner try, such as the form read or document
                // creation, and rethrows them without cancelling the event.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The success flag is passed through so the document can also react to a
                    // failed add; an exception here is reported rather than rethrown, and the
                    // finally block still runs.
                    TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Ends the freeze and releases the form that OnFormDataAddBefore left open.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Follows the same steps as the add path, but prepares the form through
        /// LoadToFormBeforeUpdate, and OnFormDataUpdateAfter completes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TRADE);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                    // On a failed update only AfterUpdate runs; the early return still passes
                    // through the outer finally, so the form is unfrozen and released.
                    if (!businessObjectInfo.ActionSuccess)
                        return;
                    // After a successful update, the form is refilled from the document so it
                    // shows the saved state.
                    TemporaryUdo.LoadToForm(TemporaryForm);
                    DataSource dataSources = TemporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    try
                    {
                        try
                        {
                            // Item throws when the form has no "Load" user data source, and the
                            // catch then creates it as a short number of size 5 before setting the
                            // same value.
                            UserDataSource load = userDataSources.Item("Load");
                            try
                            {
                                load.ValueEx = "2";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(load);
                            }
                        }
                        catch
                        {
                            UserDataSource load = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                load.ValueEx = "2";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(load);
                            }
                        }
                    }
                    finally
                    {
                        // Both COM wrappers are released whichever branch set the value.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the document from the form and cancels the delete with a translated message
        /// carrying the entry's Code when CanDelete refuses it. This call passes no second argument
        /// to LoadFromForm, unlike the add and update paths.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TRADE);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the add and update paths, a failure here only cancels the event,
                    // because the finally below unfreezes and releases the form.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // The bubble flag is false only when the delete was cancelled; otherwise the
                    // form stays unreleased so OnFormDataDeleteAfter can still use TemporaryForm.
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The form was already unfrozen in OnFormDataDeleteBefore; this step mainly
                    // releases the form kept for the after-delete step.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses local variables rather than TemporaryForm and TemporaryUdo, so loading a record
        /// does not overwrite state held between a pending Before and After pair.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form businessForm = businessObjectInfo.CurrentForm;
                ITrade udoTemporary = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TRADE);
                try
                {
                    businessForm.Freeze(true);
                    udoTemporary.LoadFromForm(businessForm);
                    udoTemporary.LoadToFormAfterLoad(businessForm);
                    // Any mode other than view is set to OK after loading, so the filled-in values
                    // do not leave the form in a changed state; view mode stays as it is.
                    if (businessForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        businessForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    businessForm.Freeze(false);
                    Memory.ReleaseComObject(businessForm);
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

                // Only events from forms whose FormTypeEx is exactly "DORBEFEN_Trade" are
                // accepted; all others return false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
