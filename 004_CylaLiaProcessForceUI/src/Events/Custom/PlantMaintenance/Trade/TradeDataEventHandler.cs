/*
 * Handles the add, update, delete and load data events of "DORBEFEN_Trade" forms by copying the
 * form into a Trade document and letting that document adjust the form or react to the result. For
 * add, update and delete, the before-handler stores the current form and a new document in the
 * inherited TemporaryForm and TemporaryUdo fields, and the matching after-handler works on those
 * same objects. The before-handler must therefore run first, and one before/after pair must finish
 * before the next event of the same kind starts. The load handler uses only local variables and
 * does not touch those shared fields.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Callback;
using CylaLia.Core.Callback.SingleRecord;
using CylaLia.Core.DI.BaseObjects;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using CylaLia.ProcessForce.UI.Events.Custom.SingleRecord;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Events.Table;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Trade")]
    internal partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler()
        {
        }

        /// <summary>
        /// Captures the form and a new Trade document for OnFormDataAddAfter, loads the document
        /// from the form (refreshing matrixes), then lets it prepare the form before the add goes
        /// ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new document is created on every add, so whatever a previous event left in
                // TemporaryUdo is replaced.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    // When loading succeeds the form stays frozen here; only OnFormDataAddAfter or
                    // the catch below unfreezes it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(form: TemporaryForm, refreshMatrixes: true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form: TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    // Clears the bubble flag and passes on the exception text, which under the SAP
                    // UI event model stops the add from going ahead.
                    SetBubbleEvent(false, e.Message);
                    // On this failure path the form is unfrozen and its COM reference released
                    // right away.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on TemporaryUdo and TemporaryForm set by OnFormDataAddBefore and passes
        /// ActionSuccess, so the document is told whether the add succeeded or failed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    // Errors are shown to the user instead of thrown, so the finally block still
                    // ends the freeze.
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Ends the freeze started in OnFormDataAddBefore and releases the stored form
                    // reference.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like OnFormDataAddBefore, except that the document prepares the form through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(form: TemporaryForm, refreshMatrixes: true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(form: TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports the update result to the stored document. On success it reloads the form from
        /// that document and sets the form's "Load" user data source to "2".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    // On failure the method returns here, but the finally block below still
                    // unfreezes and releases the form. The form is not reloaded and "Load" keeps
                    // its old value.
                    if (!businessObjectInfo.ActionSuccess)
                        return;
                    (TemporaryUdo as UIUDOBean).LoadToForm(form: TemporaryForm);
                    {
                        // Each COM collection is held in its own variable so the finally block can
                        // release it explicitly.
                        var _dataSources_ = TemporaryForm.DataSources;
                        var _userDataSources1_ = _dataSources_.UserDataSources;

                        try
                        {
                            SAPbouiCOM.UserDataSource userdatasource;
                            // Item throws when no "Load" source exists yet. The catch then adds it
                            // as a short number of length 5, so either way the value ends up set
                            // and the reference released.
                            try
                            {
                                // Get a reference to the data source
                                userdatasource = _userDataSources1_.Item("Load");
                                try
                                {
                                    userdatasource.ValueEx = "2";
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasource);
                                }
                            }
                            catch
                            {
                                // Add the data source, if item not found
                                userdatasource = _userDataSources1_.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                                try
                                {
                                    userdatasource.ValueEx = "2";
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasource);
                                }
                            }
                        }
                        finally
                        {
                            // Released in the reverse order from how they were obtained.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_userDataSources1_);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataSources_);
                        }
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
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the document from the form without refreshing matrixes and cancels the delete when
        /// CanDelete returns false, showing a translated message that includes the document's Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(form: TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception e)
                {
                    // Any exception while loading or checking also cancels the delete.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here whatever the outcome.
                    TemporaryForm.Freeze(false);
                    // A false bubble flag means the delete was cancelled, so the form is released
                    // now. Otherwise the reference is kept for OnFormDataDeleteAfter.
                    if (!GetBubbleEvent())
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the document stored by OnFormDataDeleteBefore, reports the delete result to it, and
        /// then unfreezes and releases the stored form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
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
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a fresh document from the loaded form and lets it adjust the form after loading.
        /// Errors are shown to the user, not thrown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                ITrade udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // A form in view mode is left as it is; any other mode, such as update mode
                    // after LoadToFormAfterLoad changed values, is reset to OK mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The base class calls this to decide whether this handler's event methods run for the
        /// given event.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_Trade" are handled; all other forms are
                // ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
