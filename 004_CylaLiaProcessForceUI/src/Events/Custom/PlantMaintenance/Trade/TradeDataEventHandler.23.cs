/*
 * Keeps SAP Business One form data for the "DORBEFEN_Trade" form type in step with a Trade
 * document object that comes from UdoFactoryClass. For add, update and delete, the "before"
 * handler stores the current form and a fresh document in the shared TemporaryForm and
 * TemporaryUdo fields. It then freezes the form and copies the form data into the document. The
 * matching "after" handler reads those same fields, so it depends on its "before" call having run
 * first. When a "before" step throws, the event is cancelled with SetBubbleEvent, and the form is
 * unfrozen and its COM reference released. Loading uses local variables instead of the shared
 * fields.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    /// <summary>
    /// The same string is compared against FormTypeEx in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_Trade")]
    internal class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document is created for each add and kept in the shared field, where
            // OnFormDataAddAfter reads it.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);

            try
            {
                // On success the form stays frozen until OnFormDataAddAfter unfreezes it.
                TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // Cancels the add, using the exception message as the reason, and undoes the
                // freeze and form capture made above.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passes the outcome of the add to the document created in OnFormDataAddBefore.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Undoes the freeze and releases the form reference taken in OnFormDataAddBefore,
                // whether or not AfterAdd threw.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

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
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // On a failed update, the return skips the reload, but the outer finally still
                // unfreezes and releases the form.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                DataSource dataSource = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    // The code relies on Item throwing when "Load" is missing; the catch below
                    // then adds it. Either way "Load" ends up holding "2".
                    var loadDS = userDataSources.Item("Load");
                    try
                    {
                        loadDS.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadDS);
                    }
                }
                catch
                {
                    // Creates "Load" as a short number of size 5, then sets it to the same value
                    // as the branch above.
                    UserDataSource newLoadDS = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        newLoadDS.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(newLoadDS);
                    }
                }
                finally
                {
                    // Releases the COM wrappers in reverse order of acquisition, on both the found
                    // and the created path.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            bool cancelled = false;

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A refused delete is cancelled with a translated message that includes the
                // document's Code.
                if (!TemporaryUdo.CanDelete())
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
                // Unlike add and update, delete always unfreezes here. The form is released here
                // when the delete is cancelled, otherwise in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form captured in OnFormDataDeleteBefore, which keeps it when the
                // delete was not cancelled there.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Local variables keep a load from overwriting the shared fields that a pending add,
            // update or delete pair still needs.
            ITrade trade = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);

            try
            {
                form.Freeze(true);
                (trade as UIUDOBean).LoadFromForm(form);
                (trade as UIUDOBean).LoadToFormAfterLoad(form);

                // A form left in any mode other than view is set to OK mode after the reload.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this form type are handled; any other form yields false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
