/*
 * Handles the data events of the plant maintenance Trade form. Each Before handler takes the
 * event's form, creates a Trade document through the factory, freezes the form and copies its data
 * into the document. The matching After handler reuses that form and document through
 * TemporaryForm and TemporaryUdo to finish the action, then unfreezes and releases the form.
 * Before and After must therefore run in pairs for one form at a time, because another Before call
 * would overwrite both shared fields. The load handler uses only local variables, and HandleEvent
 * limits all of this to one form type.
 */
using CylaLia.Core.DI.Form;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    internal partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.PlantMaintenanceTrade);
            try
            {
                // On success the form stays frozen after this method returns, and
                // OnFormDataAddAfter unfreezes it in its finally block.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception error)
            {
                // When loading fails, the add is stopped here with the error message. The form is
                // unfrozen and released at once instead of waiting for the After handler.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, error.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception er)
            {
                // Errors from AfterAdd are registered and displayed, not rethrown, so the finally
                // block still undoes the freeze from OnFormDataAddBefore.
                ExceptionHandler.RegisterErrorAndDisplay(er.Message, true, er);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.PlantMaintenanceTrade);
            try
            {
                // As with add, a successful Before step leaves the form frozen until
                // OnFormDataUpdateAfter.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception error)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, error.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // AfterUpdate hears the outcome either way. Only a successful update reloads the
                // form from the document and writes the "Load" user data source.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                var ds = TemporaryForm.DataSources;
                var uds = ds.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no user data source named "Load". The
                        // catch then adds one as a short number of length 5, so both paths end
                        // with its value set to "2".
                        var item = uds.Item("Load");
                        try
                        {
                            item.ValueEx = "2";
                        }
                        finally
                        {
                            // Each COM object taken from the form is released in its own finally,
                            // even if setting ValueEx throws.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        }
                    }
                    catch
                    {
                        var addedItem = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            addedItem.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(addedItem);
                        }
                    }
                }
                finally
                {
                    // The user data sources collection is released before the DataSources object
                    // it came from.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch (System.Exception er)
            {
                ExceptionHandler.RegisterErrorAndDisplay(er.Message, true, er);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.PlantMaintenanceTrade);
            // Records whether the delete was stopped. Only then is the form released here;
            // otherwise OnFormDataDeleteAfter releases it.
            var cancelled = false;
            try
            {
                // Unlike add and update, the finally block below always unfreezes the form, so the
                // form is not frozen while the delete runs.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is stopped with a translated message
                // that includes the document's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (System.Exception error)
            {
                cancelled = true;
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception er)
            {
                ExceptionHandler.RegisterErrorAndDisplay(er.Message, true, er);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore, so this call only
                // repeats that state before the release.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses a local form and document, so a load never overwrites the fields shared by a
            // Before/After pair.
            var form = businessObjectInfo.CurrentForm;
            var tUdo = UdoFactoryClass.CreateDocument(ObjectTypes.PlantMaintenanceTrade);
            try
            {
                form.Freeze(true);
                (tUdo as UIUDOBean).LoadFromForm(form);
                (tUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // After loading, any mode except view mode is set to OK mode. A form opened for
                // viewing keeps its view mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception er)
            {
                ExceptionHandler.RegisterErrorAndDisplay(er.Message, true, er);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only events from forms whose FormTypeEx is "DORBEFEN_Trade" reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Case-sensitive string equality. A null FormTypeEx gives false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }

    }

}
