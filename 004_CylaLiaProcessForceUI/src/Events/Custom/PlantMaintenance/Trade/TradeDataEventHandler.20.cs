/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_Trade", pairing each add, update and
 * delete handler with an after handler that share state through TemporaryForm and TemporaryUdo.
 * Each before handler captures the current form, creates a new Trade document through the factory,
 * freezes the form and loads the form's values into that document. The matching after handler
 * passes the action's success flag to the document, then unfreezes and releases the form. A
 * failing before handler cancels the action with SetBubbleEvent(false, ...) and releases the form
 * itself. The load handler uses only local variables.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    internal partial class TradeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form is left frozen after this handler; OnFormDataAddAfter unfreezes and releases it
        /// using the same TemporaryForm.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // On error, the form is unfrozen and released here, so a cancelled add does not
                // leave it frozen.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Depends on TemporaryUdo and TemporaryForm set by OnFormDataAddBefore. The finally block
        /// unfreezes and releases the form whether or not AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Follows the same pattern as OnFormDataAddBefore, but calls LoadToFormBeforeUpdate, and
        /// OnFormDataUpdateAfter finishes the work.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // A failed update returns through the outer finally, so the form is still unfrozen
                // and released without being reloaded.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var dataSources = TemporaryForm.DataSources;
                var dataSourceParams = dataSources.UserDataSources;
                try
                {
                    // Item throws when no user data source named "Load" exists. The catch then
                    // adds it as a short number of size 5, so either path ends with Load set to
                    // "2".
                    var load = dataSourceParams.Item("Load");
                    try
                    {
                        load.ValueEx = "2";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    var load = dataSourceParams.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        load.ValueEx = "2";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // Both collection wrappers are released whichever branch ran.
                    Core.DI.Tools.Memory.ReleaseComObject(dataSourceParams);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Unlike add and update, LoadFromForm is called here without the second argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When the document refuses deletion, the event is cancelled with a translated
                // message that includes the document's Code.
                if (!TemporaryUdo.CanDelete()) SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released here only when the delete was cancelled. Otherwise the
                // reference is kept for OnFormDataDeleteAfter, which releases it.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works on a local form and a fresh document, independent of the fields shared by the add,
        /// update and delete handlers.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ITrade udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode keeps that mode. Any other mode is set to OK mode after the
                // document has written its values into the form.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits every handler in this class to forms whose FormTypeEx is exactly
        /// "DORBEFEN_Trade", the same id given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
