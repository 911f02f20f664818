/*
 * Handles the add, update, delete and load data events of SAP Business One forms of type
 * "DORBEFEN_Trade" by passing each one through a Trade document made by the UDO factory. Each
 * Before handler stores the current form and a new document in TemporaryForm and TemporaryUdo,
 * freezes the form and fills the document from it. The matching After handler uses those same two
 * fields to report the outcome to the document, then unfreezes and releases the form. A Before
 * call must therefore come before its After call on the same instance. If a Before handler fails,
 * it stops the action through SetBubbleEvent(false, ...) and releases the form itself.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    internal partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document go into fields rather than locals because OnFormDataAddAfter
            // reads them; when this method succeeds, the form stays frozen until that handler
            // unfreezes it.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.bom_Trade);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released here, because OnFormDataAddAfter is
                // not relied on to do it, and the exception message is passed to
                // SetBubbleEvent(false, ...) to stop the add.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // ActionSuccess tells the document whether the add went through; any error is
            // registered and displayed, not rethrown.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception dex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(dex.Message, true, dex);
            }
            finally
            {
                // Ends the freeze started in OnFormDataAddBefore and releases the form stored
                // there, on success and on error alike.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Captures the form and document the same way as for an add, but the document prepares
            // the form with LoadToFormBeforeUpdate.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.bom_Trade);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // A failed update returns at once without reloading the form, but the outer
                // finally block still unfreezes and releases it.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // DataSources and UserDataSources are held in their own variables so the inner
                // finally block can release each of these COM objects.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item("Load") is tried first; if it throws, for example because no such
                        // data source exists yet, the catch adds "Load" as a short number of size
                        // 5 and sets the same value "2".
                        var userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // These are released in reverse order of acquisition, and only after the
                    // "Load" data source itself has been released.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception dex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(dex.Message, true, dex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.bom_Trade);
            // cancelled records whether the delete was stopped, since only then is the form
            // released here; otherwise OnFormDataDeleteAfter still needs TemporaryForm.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is vetoed with a translated message
                // that includes the document's Code.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", new object[] { TemporaryUdo.Code }));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here on every path, so it is not
                // frozen while the delete runs.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception dex)
            {
                // Errors from AfterDelete are registered and displayed; the finally block still
                // releases the form.
                ExceptionHandler.RegisterErrorAndDisplay(dex.Message, true, dex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form captured in OnFormDataDeleteBefore is released here, after the delete
                // has finished (there, when the delete is cancelled).
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Load has no paired Before handler, so the form and document stay local and are not
            // kept in the shared fields.
            var Frm = businessObjectInfo.CurrentForm;
            ITrade Doc = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.bom_Trade);
            try
            {
                Frm.Freeze(true);
                (Doc as UIUDOBean).LoadFromForm(Frm);
                (Doc as UIUDOBean).LoadToFormAfterLoad(Frm);
                // After loading, any mode other than view mode is set to OK mode, so the freshly
                // loaded record is not shown as changed; a form in view mode keeps that mode.
                if (Frm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    Frm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is unfrozen and released whether or not loading succeeded.
                Frm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Frm);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_Trade" are handled, and every other form's data events are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
