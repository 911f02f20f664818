/*
 * Handles the add, update, delete and load data events of the Trade form by passing each through a
 * pf_Trade document bean, which reads values from the form and writes prepared values back. Each
 * Before handler stores the current form and a new document in the shared TemporaryForm and
 * TemporaryUdo members, freezes the form, and lets the bean prepare it. The matching After handler
 * reuses those same members, so it relies on its Before call having run first; it reports the
 * action's outcome to the bean, then unfreezes and releases the stored form. The load handler
 * works only on local variables. HandleEvent limits all of this to forms of type DORBEFEN_Trade.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    internal partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler() : base() { }

        /// <summary>
        /// If the bean fails to read or prepare the form, the add is cancelled through
        /// SetBubbleEvent(false) with the error text, and the form is unfrozen and released. On
        /// success the form stays frozen until OnFormDataAddAfter unfreezes it. Errors raised while
        /// getting the form or creating the document are rethrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pf_Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // Unfreezing comes before cancelling, because OnFormDataAddAfter will not
                    // unfreeze a form whose add was cancelled here.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ActionSuccess is passed through so the bean can react to either a completed or a failed
        /// add. Exceptions are shown to the user rather than rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This releases the form that was frozen and stored in OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same steps and failure path as OnFormDataAddBefore, except that the bean
        /// prepares the form with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pf_Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The bean is told the outcome first. Only after a successful update is the form refilled
        /// from the bean and the "Load" user data source set to 2.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                if (!businessObjectInfo.ActionSuccess)
                {
                    // Returning here still runs the outer finally, so the form is unfrozen and
                    // released even when the update failed.
                    return;
                }
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                var sources = TemporaryForm.DataSources;
                var userSources = sources.UserDataSources;
                try
                {
                    try
                    {
                        // Any exception while looking up "Load" is treated as the source not
                        // existing. The catch then creates it as a short number of size 5 and sets
                        // the same value.
                        UserDataSource ds = userSources.Item("Load");
                        try
                        {
                            ds.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                        }
                    }
                    catch
                    {
                        UserDataSource addedSource = userSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            addedSource.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(addedSource);
                        }
                    }
                }
                finally
                {
                    // The data source collections obtained above are released whether or not
                    // setting the value succeeded.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sources);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// The bean only reads the form here, without the extra argument used for add and update.
        /// Deletion is cancelled when CanDelete returns false, with a translated message that
        /// includes the entry's Code, or when reading the form throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pf_Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here, before the delete runs.
                    TemporaryForm.Freeze(false);
                    // The form is released only when the delete was cancelled. Otherwise it stays
                    // stored for OnFormDataDeleteAfter, which releases it.
                    if (!GetBubbleEvent())
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the delete outcome to the document prepared in OnFormDataDeleteBefore. Errors are
        /// displayed, not rethrown.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This frees the form that OnFormDataDeleteBefore kept when it let the delete go
                // ahead.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and a local document cast to ITrade, so the shared members used by the
        /// other handlers are left untouched. Errors in the bean are displayed, and the form is
        /// always unfrozen and released.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var udo = (CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade.ITrade)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pf_Trade);
                try
                {
                    form.Freeze(true);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // Any form not in view mode is set to OK mode after the bean writes to it; a
                    // form in view mode keeps its mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events raised from the DORBEFEN_Trade form are handled; events from other
                // forms of the same object are ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
