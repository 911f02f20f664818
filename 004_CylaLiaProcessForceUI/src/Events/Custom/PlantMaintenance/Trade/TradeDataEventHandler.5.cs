/*
 * Handles SAP Business One UI form data events for "DORBEFEN_Trade" forms, passing each add,
 * update, delete and load through a Trade document created by UdoFactoryClass. The before-events
 * freeze the form, copy its values into a new document, and cancel the action through
 * SetBubbleEvent when a step fails. They keep the form and document in the shared TemporaryForm
 * and TemporaryUdo fields, which the matching after-event reads, so each after-event depends on
 * its before-event having run first. The after-events unfreeze the form and release its COM
 * reference. Load uses its own local document and leaves the shared fields alone.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    /// <summary>
    /// The attribute key is the same string that HandleEvent compares against the form type.
    /// </summary>
    [EnableEvent("DORBEFEN_Trade")]
    class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler() : base()
        {

        }

        /// <summary>
        /// On success the form is left frozen and TemporaryForm is not released, because
        /// OnFormDataAddAfter unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Trade);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // Only the failure path unfreezes and releases here, since the add is cancelled
                // with the exception message.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses the TemporaryUdo set in OnFormDataAddBefore, and passes ActionSuccess so the
        /// document is told about a failed add as well as a successful one.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isMessageBox: true, ex);
            }
            finally
            {
                // Runs even when AfterAdd throws, which undoes the Freeze(true) left over from the
                // before-event.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same pattern as OnFormDataAddBefore, but writes back with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Trade);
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
                // After a failed update, only AfterUpdate runs and the form is not refilled; the
                // finally block still unfreezes and releases it.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // Each COM object taken here is released in the inner finally, in the reverse
                // order of acquisition.
                DataSource ds = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                try
                {
                    try
                    {
                        // If looking up "Load" throws, the catch block creates it as a short
                        // number of length 5 and sets the same value, so the source ends up
                        // holding "2" either way.
                        SAPbouiCOM.UserDataSource userDataSource = uds.Item("Load");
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
                        SAPbouiCOM.UserDataSource userDataSource = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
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
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isMessageBox: true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, this calls LoadFromForm without the second argument and does not
        /// write back to the form. It only checks whether deletion is allowed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Trade);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A refusal cancels the delete with a translated message that contains the entry's
                // Code.
                if (!TemporaryUdo.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form reference is kept only when the delete goes ahead, so that
                // OnFormDataDeleteAfter can still use it. A cancelled delete releases it here.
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
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isMessageBox: true, ex);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore, so this call repeats
                // the unfreeze before the release.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Builds a local document instead of using TemporaryUdo, so a load does not disturb a
        /// pending add, update or delete.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ITrade StartForm = (ITrade)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Trade);
            try
            {
                form.Freeze(true);
                (StartForm as UIUDOBean).LoadFromForm(form);
                (StartForm as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode stays in view mode, and any other mode, for example add
                // mode, is switched to OK mode after the load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isMessageBox: true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx equals "DORBEFEN_Trade" exactly. The
        /// string comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
