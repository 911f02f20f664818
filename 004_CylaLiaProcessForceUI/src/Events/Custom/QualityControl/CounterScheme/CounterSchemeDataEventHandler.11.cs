/*
 * Handles SAP Business One business-object data events for forms whose FormTypeEx is
 * "DORBEFEN_CtScheme". Each add, update, delete and load goes through a counter scheme document
 * created by UdoFactoryClass. Each before handler builds a fresh document, fills it from the form
 * and lets it validate or adjust the form; a false result or an exception cancels the action
 * through SetBubbleEvent(false, ...) with a translated message. Each before/after pair shares the
 * document through the temporaryUdo field, and update and delete also share the form through
 * temporaryForm, so each after handler relies on its before handler having run first on the same
 * instance. Forms are frozen while being edited and released as COM objects once their handler or
 * pair is finished.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.MatrixTools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Data;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.UI.Events.Custom;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    [SmartLogging]
    [EnableEvent("DORBEFEN_CtScheme")]
    internal partial class CounterSchemeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before an add is committed. The document loaded from the form may rewrite or reject
        /// the form data, and it stays in temporaryUdo for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm;
            try
            {
                currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    temporaryUdo =
                        UdoFactoryClass.CreateDocument("",ObjectTypes.CounterScheme);
                    ((UIUDOBean)temporaryUdo).LoadFromForm(currentForm, true);
                    // A false result leaves the reason in ErrorDescription; passing false to
                    // SetBubbleEvent stops the add and shows that reason in the translated
                    // message.
                    if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeAdd(currentForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while creating, loading or validating the document also cancels
                    // the add, after the exception is logged.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
                }
                finally
                {
                    // Runs on both paths so the form is never left frozen; the form can be
                    // released here because the after handler reads its own reference from
                    // businessObjectInfo.
                    currentForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                }
            }
            catch (Exception ex)
            {
                // throw; rethrows the exception with its original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Passes ActionSuccess to the document kept by OnFormDataAddBefore; errors are only logged
        /// and shown on the status bar, with no cancellation.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm;
            try
            {
                currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    ((UIUDOBean)temporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike add, the form is stored in temporaryForm and stays frozen and unreleased
                // on success, so OnFormDataUpdateAfter can reload it; both failure paths below
                // unfreeze and release it themselves because the update is cancelled.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                try
                {
                    temporaryUdo =
                        UdoFactoryClass.CreateDocument("",ObjectTypes.CounterScheme);
                    ((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm, true);
                    if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeUpdate(temporaryForm))
                    {
                        temporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                    }
                }
                catch (Exception ex)
                {
                    temporaryForm.Freeze(false);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Finishes an update started by OnFormDataUpdateBefore: reports the outcome to the
        /// document, reloads the form from it, then sets the form's user data source "Load" to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)temporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)temporaryUdo).LoadToForm(temporaryForm);
                try
                {
                    DataSource dataSources = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource userDataSource;
                    try
                    {
                        // Item throws when no data source named "Load" exists; the COM wrappers
                        // obtained so far are released before the exception is rethrown into the
                        // outer catch, which creates the source.
                        userDataSource = userDataSources.Item("Load");
                    }
                    catch
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        throw;
                    }
                    try
                    {
                        userDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch
                {
                    // Fallback path: adds "Load" as a short number of length 5 and sets it to "1",
                    // releasing every COM object in finally blocks.
                    DataSource dataSources = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    try
                    {
                        UserDataSource userDataSource = userDataSources.Add(
                            "Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors raised after the update are only logged and shown on the status bar, with
                // no cancellation.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the stored form
                // whether or not the steps above failed.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields for OnFormDataDeleteAfter, which
                // releases the form unless the delete is cancelled here.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                bool deleteCancelled = false;
                try
                {
                    temporaryForm.Freeze(true);
                    ((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm);
                    // When the document reports that the entry cannot be deleted, the delete is
                    // cancelled with a translated message and the flag is set.
                    if (!temporaryUdo.CanDelete())
                    {
                        deleteCancelled = true;
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
                    }
                }
                catch (Exception ex)
                {
                    deleteCancelled = true;
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
                }
                finally
                {
                    temporaryForm.Freeze(false);
                    if (deleteCancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Reports the delete outcome to the document created in OnFormDataDeleteBefore, then
        /// unfreezes and releases the form kept in temporaryForm.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((UIUDOBean)temporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
                }
                finally
                {
                    // OnFormDataDeleteBefore already unfroze the form; this call repeats that
                    // before the release.
                    temporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// After a record is loaded, a new document is filled from the form and writes back to it;
        /// the local temporaryUdo hides the field, so nothing is kept for other handlers.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm;
            ICounterScheme temporaryUdo;
            try
            {
                currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    temporaryUdo =
                        UdoFactoryClass.CreateDocument("",ObjectTypes.CounterScheme);
                    ((UIUDOBean)temporaryUdo).LoadFromForm(currentForm);
                    ((UIUDOBean)temporaryUdo).LoadToFormAfterLoad(currentForm);
                }
                catch (Exception ex)
                {
                    // No event is cancelled after a load; the error is only logged and displayed.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Limits this handler to events from forms of type "DORBEFEN_CtScheme", the same form type
        /// named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
    }
}
