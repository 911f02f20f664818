/*
 * Handles the SAP Business One UI data events (add, update, delete and load) for counter scheme
 * forms by handing the form's contents to a bean built by UdoFactoryClass. Each "before" handler
 * builds a fresh bean from the form and cancels the event with a translated message through
 * SetBubbleEvent(false, …) when the bean rejects it or an exception is thrown. The matching
 * "after" handler passes ActionSuccess to the same bean. The bean is kept in temporaryUdo, and for
 * update and delete the form is kept in temporaryForm, so each "after" handler depends on its
 * "before" handler having run first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.Events.ArgsStructs;
    using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Forms.Tools;
    using CylaLia.Core.ObjectsBrowser.Tools;
    using CylaLia.Core.Translations;
    using CylaLia.Core.DI.Tools;

    using System;
    using SAPbouiCOM;

    /// <summary>
    /// The same form type string is compared in HandleEvent, so the two values must be kept equal.
    /// </summary>
    [EnableEvent("DORBEFEN_CtScheme")]
    class CounterSchemeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The add path freezes, thaws and releases its own local form reference inside this
        /// handler. Only the bean outlives the call, for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {

                form.Freeze(true);

                // Replaces the shared bean on every add. OnFormDataAddAfter calls AfterAdd on this
                // instance, so another before-event arriving between the two would swap it.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception exc)
            {
                // The exception is logged and the add is cancelled, so a failure while preparing
                // the record never lets the add go ahead.
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", exc.Message));
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// ActionSuccess tells the bean whether the add was actually committed. Since the add has
        /// already happened, errors are only logged and shown on the status bar, not cancelled.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
               
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                StatusBarTools.DisplayErrorMessage("UdoObjectAddError", exc.Message);
            }
            finally
            {
                // Only the reference taken at the top of this method is released; the freeze was
                // already undone in OnFormDataAddBefore.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// When the checks pass, the form is deliberately left frozen and held in temporaryForm;
        /// OnFormDataUpdateAfter thaws and releases it. Only the rejection and exception paths thaw
        /// and release the form here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // The form is thawed before the event is cancelled, because no update-after
                    // handler will balance this freeze.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception exc)
            {
                // Mirrors the rejection branch: thaw, log, cancel with a translated message, then
                // release.
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", exc.Message));
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// After the bean's AfterUpdate, LoadToForm writes the bean's values back onto the
        /// still-frozen form. The user data source "Load" is then set to "1", and it is created
        /// first when the form lacks it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // Item("Load") throws when the data source does not exist. The inner catch
                // releases the COM objects it has taken and rethrows, so the outer catch can add
                // the source instead.
                try
                {
                    DataSources dataSources = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource loadDataSource;
                    try
                    {
                        loadDataSource = userDataSources.Item("Load");
                    }
                    catch
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                        throw;
                    }
                    try
                    {
                        loadDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch
                {
                    DataSources dataSources = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    try
                    {
                        // The new source is a short number with length 5, and it receives the same
                        // "1" as the existing-source path.
                        UserDataSource loadDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadDataSource);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }


            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", e.Message);
            }
            finally
            {
                // Balances the Freeze(true) from OnFormDataUpdateBefore. It runs even when
                // AfterUpdate or LoadToForm throws, so the form is never left frozen.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }

        }

        /// <summary>
        /// The form and the bean are taken before the try block, so an exception from the factory
        /// here is not caught by this handler.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // CanDelete is called through the bean's interface and needs no cast. A false
                // result cancels the delete with a translated message.
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
                }

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", e.Message));
            }
            finally
            {
                // Unlike the update path, the form is thawed here in every case. The form object
                // itself is released here when the delete is cancelled, else in OnFormDataDeleteAfter.
                temporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Hands the delete outcome to the bean kept by OnFormDataDeleteBefore, then thaws and
        /// releases the form that handler stored.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
               
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// The local temporaryUdo shadows the shared field, so loading a record never replaces the
        /// bean that an add, update or delete is still waiting to finish.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ICounterScheme temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(form);
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception exc)
            {
                // Loading has already happened, so errors are logged and shown to the user rather
                // than cancelling anything.
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_CtScheme" are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The string == comparison is ordinal and case-sensitive, so the form type must match
            // exactly.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
