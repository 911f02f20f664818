/*
 * Handles the data events of the "DORBEFEN_Trade" form by moving values between the form and a
 * Trade document object created by UdoFactoryClass. Add, update and delete each run as a
 * Before/After pair. The Before handler stores the form and a new document in the shared
 * TemporaryForm and TemporaryUdo fields, freezes the form and loads it into the document, and the
 * matching After handler reuses that state before unfreezing and releasing the form. An exception
 * in a Before handler cancels the action through SetBubbleEvent. Loading uses a local form and
 * document and leaves the shared fields untouched.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Mapping;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Forms;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler() { }
        /// <summary>
        /// On success the form stays frozen and held until OnFormDataAddAfter unfreezes and
        /// releases it. On an exception it is unfrozen and released here, and the add is cancelled
        /// with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in a field so the After handler can reach it, which relies on the
            // Before event always preceding its After event.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                // Freezing suspends redrawing while the document reads from and writes back to the
                // form.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// AfterAdd is given the success flag, so it also runs when the add failed. The finally
        /// always ends the freeze and releases the form taken in OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                // The add has already happened, so errors are only logged and shown, not used to
                // cancel.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Follows the add pattern, but finishes with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // After a failed update, AfterUpdate has still run, but the form is neither
                // reloaded nor given the "Load" value. The outer finally still unfreezes it.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                var ds = TemporaryForm.DataSources;
                var udsColl = ds.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" user data source exists. The catch then
                        // creates one as a short number of size 5 and sets the same value, so both
                        // paths end with "Load" set to "2".
                        SAPbouiCOM.UserDataSource uds = udsColl.Item("Load");
                        try
                        {
                            uds.ValueEx = "2";
                        }
                        finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds); }
                    }
                    catch
                    {
                        SAPbouiCOM.UserDataSource uds = udsColl.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            uds.ValueEx = "2";
                        }
                        finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds); }
                    }
                }
                finally
                {
                    // Runs whichever branch was taken, releasing the collection wrappers obtained
                    // above.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsColl);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        /// <summary>
        /// The form is held in the shared field only when the delete goes ahead, because
        /// OnFormDataDeleteAfter must still release it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A document that reports it cannot be deleted cancels the delete with a
                // translated message that includes its Code.
                if (!TemporaryUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Delete unfreezes here in every case; the form itself is released here when the
                // delete is cancelled, else in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// The form was already unfrozen in OnFormDataDeleteBefore. The finally unfreezes it again
        /// and then releases it.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works only on locals, so a load that fires between a Before and After pair does not
        /// overwrite TemporaryForm or TemporaryUdo.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ITrade temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                form.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(form);
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Loaded data is shown in OK mode, meaning no pending changes, unless the form is
                // in view mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_Trade" reach this handler; every other form
            // type is passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
