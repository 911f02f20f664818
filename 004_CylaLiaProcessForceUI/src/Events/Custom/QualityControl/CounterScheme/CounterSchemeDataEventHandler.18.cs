/*
 * Handles SAP Business One data events (add, update, delete, load) for the form type
 * "DORBEFEN_CtScheme" by passing each to a counter document built by UdoFactoryClass from the
 * form's contents. Before handlers let that document check or adjust the form, and cancel the
 * event with a translated message through SetBubbleEvent(false, ...) when it refuses or throws.
 * After handlers pass ActionSuccess back to the document the matching before handler created. For
 * add, update and delete, that document is kept in the temporaryUdo field; update and delete also
 * keep the form in temporaryForm, so each after handler depends on its before handler having run
 * for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    [EnableEvent("DORBEFEN_CtScheme")]
    internal partial class CounterSchemeDataEventHandler : ApplicationDataEvent
    {
        #region FormAddEvents

        /// <summary>
        /// The form stays frozen while the document reads and rewrites it, and the finally block
        /// unfreezes and releases it on every path, including the early return.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Stored in the shared field rather than a local because OnFormDataAddAfter
                // reports the outcome to this same instance.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Counters);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add and shows the document's own ErrorDescription
                // inside the translated "UdoObjectAddError" message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // A thrown exception is logged and also cancels the add, so nothing is saved after
                // a failed check.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// By this point the add has already happened, so errors can only be logged and shown in
        /// the status bar; there is no event left to cancel.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        #endregion

        #region FormUpdateEvents

        /// <summary>
        /// Unlike add, a successful check leaves the form frozen and unreleased in temporaryForm,
        /// and OnFormDataUpdateAfter unfreezes and releases it; only the failure paths below do
        /// that here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Counters);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // Unfreezes and releases here because a cancelled update never reaches the
                    // after handler.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                // Same cleanup as the refusal branch, but for an exception thrown during creation,
                // loading or checking.
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Reports the update outcome, writes the document back into the form, then sets the user
        /// data source "Load" to "1", creating it first if the form does not have it yet.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                try
                {
                    DataSource dataSources = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource userDataSource;
                    try
                    {
                        // Item throws when no source with this name exists; the catch below
                        // releases the two collections and rethrows so that the outer catch
                        // creates the source.
                        userDataSource = userDataSources.Item("Load");
                    }
                    catch
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                        throw;
                    }
                    try
                    {
                        // This finally releases all three COM objects whether or not setting the
                        // value succeeds.
                        userDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch
                {
                    DataSource dataSources = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    try
                    {
                        // Creates the missing source as a short number of size 5 before setting
                        // it, so later updates of the same form take the lookup path instead.
                        UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
            }
            finally
            {
                // Undoes the freeze and takes over the release left pending by
                // OnFormDataUpdateBefore.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }
        #endregion

        #region FormDeleteEvents

        /// <summary>
        /// Asks the counter document whether the entry may be deleted, and cancels the delete with
        /// a translated message if it may not or if the check throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Counters);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // Refusal only cancels the event; the form is still unfrozen in the finally block
                // below.
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
            }
            finally
            {
                // The form is unfrozen here, and released only when the delete is cancelled,
                // because otherwise OnFormDataDeleteAfter still uses it.
                temporaryForm.Freeze(false);
                // A delete that still bubbles keeps the form for OnFormDataDeleteAfter, which
                // releases it there.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Tells the document kept by the before handler whether the delete succeeded, then
        /// releases the form that handler passed on.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }
        #endregion

        /// <summary>
        /// Uses a local document instead of the shared fields, so a load never interferes with a
        /// pending add, update or delete.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                ICounterScheme counterScheme = UdoFactoryClass.CreateDocument("", ObjectTypes.Counters);
                (counterScheme as UIUDOBean).LoadFromForm(form);
                (counterScheme as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception ex)
            {
                // No event is cancelled here, so the error is displayed directly as well as
                // logged.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits this handler to the one form type, the same name given in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }

    }
}
