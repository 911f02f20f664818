/*
 * Handles data events for forms whose type is "DORBEFEN_CtScheme", the value HandleEvent checks.
 * For add, update and delete, the Before handler builds a counter-scheme document from the form
 * and checks it. If a check fails or an exception is thrown, it calls SetBubbleEvent(false,
 * message). The matching After handler passes ActionSuccess to that same document. The handlers
 * share temporaryUdo and, for update and delete, temporaryForm, so each After handler depends on
 * its Before handler having run on this instance. OnFormDataLoadAfter uses its own document and
 * shares no state with the others.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    [EnableEvent("DORBEFEN_CtScheme")]
    partial class CounterSchemeDataEventHandler : ApplicationDataEvent

    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // The form stays frozen while the document reads from it and writes back to it,
                // and finally always unfreezes it.
                form.Freeze(true);
                // The document is kept in the field so that OnFormDataAddAfter calls AfterAdd on
                // this same instance.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // When LoadToFormBeforeAdd returns false, the document's ErrorDescription supplies
                // the text for the translated message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", exc.Message));
            }
            finally
            {
                // The form is released here on every path because OnFormDataAddAfter reads its own
                // CurrentForm and does not use this reference.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This form reference is used only so that it can be released in finally.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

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
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field rather than a local because OnFormDataUpdateAfter
                // reuses it. That handler reloads the record, unfreezes the form and releases it,
                // so this method releases it only when it cancels the update.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // On success the form stays frozen and held in temporaryForm until
                // OnFormDataUpdateAfter unfreezes and releases it.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception exc)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", exc.Message));
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// After AfterUpdate receives ActionSuccess, the document is written back to the form. The
        /// user data source "Load" is then set to "1", and it is created first if it does not
        /// exist.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // Item("Load") throws when the source is missing. Any exception in this block
                // leads to the catch below, which adds "Load" as a short number of size 5 and sets
                // it to "1".
                try
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    SAPbouiCOM.UserDataSource loadDataSource;
                    try
                    {
                        loadDataSource = userDataSources.Item("Load");
                    }
                    catch
                    {
                        // The collection wrappers are released before the rethrow, because the
                        // catch below fetches fresh ones.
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
                    // If Add throws, for example because "Load" already exists, the exception
                    // reaches the outer catch and is reported as an update error.
                    var formDataSources = temporaryForm.DataSources;
                    var dataSource = formDataSources.UserDataSources;
                    try
                    {
                        var tmpReference = dataSource.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            tmpReference.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(tmpReference);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(formDataSources);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", exc.Message);
            }
            finally
            {
                // This unfreezes and releases the form that OnFormDataUpdateBefore froze and kept,
                // even when the update or reload failed.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other Before handlers, this one takes the form and creates the document
            // before the try block.
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // CanDelete on the document loaded from the form decides the outcome; false
                // cancels with a fixed message that has no details.
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", exc.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
                // GetBubbleEvent is false only when this handler cancelled, and only then is the
                // form released here. Otherwise temporaryForm is kept for OnFormDataDeleteAfter,
                // which releases it.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", exc.Message);
            }
            finally
            {
                // This releases the form kept by OnFormDataDeleteBefore after AfterDelete has
                // received ActionSuccess.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // A local document is used instead of temporaryUdo, so loading a record does not
                // replace the document held by a pending Before/After pair.
                ICounterScheme udo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception exc)
            {
                // RegisterErrorAndDisplay both logs the error and shows it, since a load has no
                // event to cancel.
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, and the string matches the one in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
