/*
 * Handles the add, update, delete and load data events of forms whose FormTypeEx is
 * "DORBEFEN_Trade". Each Before handler freezes the form, builds a trade document from the
 * factory, fills it from the form and runs a pre-step. It stores the form and document in
 * TemporaryForm and TemporaryUdo for the matching After handler. That After handler passes
 * ActionSuccess to the document, unfreezes the form and releases its COM object. Because of this,
 * a Before call must precede its After call on the same instance. Load uses local variables and
 * shares no state.
 */
using System.Runtime.CompilerServices;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    internal class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in a field so OnFormDataAddAfter can reach the same form and document, and
            // unfreeze and release the form.
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.ptpCustomerOrder);

            try
            {
                // On success the form stays frozen here and is unfrozen only in
                // OnFormDataAddAfter.
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm, true);
                (this.TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(this.TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // On failure the form is unfrozen and released here, and the bubble flag is
                // cleared with the exception text as the message.
                this.TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This finally block runs whether or not AfterAdd throws, so the freeze set in
                // OnFormDataAddBefore is always undone.
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Stores the same shared state as the add path, for use by OnFormDataUpdateAfter.
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.ptpCustomerOrder);

            try
            {
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm, true);
                (this.TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(this.TemporaryForm);
            }
            catch (System.Exception ex)
            {
                this.TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // After a failed update only AfterUpdate runs; the outer finally still unfreezes
                // and releases the form.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (this.TemporaryUdo as UIUDOBean).LoadToForm(this.TemporaryForm);

                var dataSources = this.TemporaryForm.DataSources;
                var dataSource = dataSources.UserDataSources;
                try
                {
                    // Sets the "Load" user data source to "2" when it exists. If the lookup
                    // throws, the catch block creates the source as a short number of size 5 and
                    // sets the same value.
                    var dataSourceItem = dataSource.Item("Load");
                    try
                    {
                        dataSourceItem.ValueEx = "2";
                    }
                    finally
                    {
                        // Each COM wrapper is released in its own finally block, so it is freed
                        // even when assigning ValueEx fails.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSourceItem);
                    }
                }
                catch
                {
                    var dataSourceItem = dataSource.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        dataSourceItem.ValueEx = "2";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSourceItem);
                    }
                }
                finally
                {
                    // Runs after both the lookup path and the create path, so both collection
                    // wrappers are always released.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.ptpCustomerOrder);

            try
            {
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm);
                // A delete refused by CanDelete is cancelled with a translated message that
                // includes the document Code.
                if (!this.TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", this.TemporaryUdo.Code));
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, this handler unfreezes the form even when it succeeds;
                // OnFormDataDeleteAfter unfreezes it again.
                this.TemporaryForm.Freeze(false);
                // The form is released here only if the delete was cancelled. Otherwise it must
                // stay alive for OnFormDataDeleteAfter, which releases it.
                if (!this.GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                // Exceptions from AfterDelete are registered and shown but not rethrown, so the
                // finally block still runs.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A fresh local document is used, so loading does not overwrite TemporaryForm or
            // TemporaryUdo from a pending Before/After pair.
            var udo = (ITrade)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptpCustomerOrder);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // After loading, any mode other than view mode, such as add or update, is reset to
                // OK mode; view mode is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_Trade" are handled; all others return
            // false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
