/*
 * Handles data events of the "DORBEFEN_Trade" form by passing form data through a Trade document
 * object created by UdoFactoryClass for each event. For add, update and delete, the before-event
 * stores the form and a new document object in TemporaryForm and TemporaryUdo, freezes the form
 * and loads its data into the object. The matching after-event then calls the object's AfterAdd,
 * AfterUpdate or AfterDelete with the action's success flag, unfreezes the form and releases it.
 * So each after-event depends on its before-event having run first on the same handler. The load
 * event works alone on local variables, and HandleEvent limits every event to that one form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
    using SAPbouiCOM;

    /// <summary>
    ///   TradeDataEventHandler class.
    /// </summary>
    [EnableEvent("DORBEFEN_Trade")]
    internal partial class TradeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>Initializes a new instance of the <see cref="TradeDataEventHandler"/> class.</summary>
        public TradeDataEventHandler() { }

        /// <summary>Called when [form data add before].</summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document object are kept in members so the matching after-event can
            // reach them; another before-event arriving first would overwrite them.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oProcessForce_Trade);

            try
            {
                // The form stays frozen when this succeeds; OnFormDataAddAfter unfreezes it.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                // The exception message is reported and the bubble flag is set to false for this
                // add.
                SetBubbleEvent(false, ex.Message);
                // The form is released here only on failure; on success it is kept for the
                // after-event.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)TemporaryForm);
            }
        }

        /// <summary>Called when [form data add after].</summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // TemporaryUdo is the object created in OnFormDataAddBefore, not a new one.
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                // Errors are registered and displayed rather than rethrown, so the finally block
                // still runs.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Unfreezing and releasing happen whether or not the add succeeded.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)TemporaryForm);
            }
        }

        /// <summary>Called when [form data update before].</summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The same form and object members are shared with OnFormDataUpdateAfter.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oProcessForce_Trade);

            try
            {
                // As in the add path, the form stays frozen on success until the after-event
                // unfreezes it.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                // On failure the form is released here; on success the after-event releases it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)TemporaryForm);
            }
        }

        /// <summary>Called when [form data update after].</summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate receives the success flag before any reloading, so it runs for failed
            // updates too.
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // On a failed update this return skips the reload and the "Load" data source, but
                // the outer finally still unfreezes and releases the form.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                // The data source collections are COM objects and are released in the finally
                // block below.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no "Load" data source, and the catch below
                        // then adds it; for example, the first successful update adds it, and
                        // later updates find it and set it again.
                        var dataSource = userDataSources.Item("Load");
                        try
                        {
                            // The value "2" is the same in both branches.
                            dataSource.ValueEx = "2";
                        }
                        finally
                        {
                            // Each data source object is released once its value has been set.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)dataSource);
                        }
                    }
                    catch
                    {
                        // The data source is created as a short number of length 5 before the
                        // value is assigned.
                        var dataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            dataSource.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)dataSource);
                        }
                    }
                }
                finally
                {
                    // The collections are released in reverse order of retrieval, whichever branch
                    // ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)dataSources);
                }
            }
            catch (System.Exception e)
            {
                // An error here is displayed and does not rethrow, so the form is still unfrozen.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)TemporaryForm);
            }
        }

        /// <summary>Called when [form data delete before].</summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oProcessForce_Trade);

            try
            {
                // The form is frozen only until this method's finally block, unlike the add and
                // update paths.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);

                // CanDelete on the loaded object decides whether the delete may continue.
                if (!TemporaryUdo.CanDelete())
                {
                    // The translated message includes the object's Code so the user sees which
                    // entry is blocked.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception while loading or checking also sets the bubble flag to false for
                // the delete.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released only when the delete has been stopped; otherwise it stays
                // for OnFormDataDeleteAfter, which unfreezes and releases it.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)TemporaryForm);
            }
        }

        /// <summary>Called when [form data delete after].</summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterDelete runs on the object created in OnFormDataDeleteBefore with the success
            // flag.
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)TemporaryForm);
            }
        }

        /// <summary>Called when [form load after].</summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Local variables are used because the load event has no before-event to pair with.
            var form = businessObjectInfo.CurrentForm;
            ITrade udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oProcessForce_Trade);

            try
            {
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // A form in any mode other than view mode is set to OK mode after loading; for
                // example, a form left in update mode becomes OK mode, while a view-mode form
                // stays as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The form is unfrozen and released whether or not loading succeeded.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)form);
            }
        }

        /// <summary>Handles the event.</summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        ///
        /// <returns>A value indicating whether the event is handled.</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_Trade" are handled; events from every other form type are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
