/*
 * Runs SAP Business One form data events for the counter scheme form through a counter scheme
 * document created by UdoFactoryClass. Each before-handler builds a fresh document, loads it from
 * the form and cancels the event with a translated message when the document rejects the change or
 * an exception occurs. The matching after-handler passes the action's success flag to the same
 * document. The fields temporaryUdo and temporaryForm carry the document and, for update and
 * delete, the frozen form from a before-handler to its after-handler, so each after call depends
 * on its before call having run first. Forms are frozen while the document reads and writes them,
 * and their COM references are released when a handler is done with them.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    /// <summary>
    /// Class responsible for handling Data Events.
    /// </summary>
    [EnableEvent("DORBEFEN_CtScheme")]
    partial class CounterSchemeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Method is run before data is added to database.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            System.Diagnostics.Debug.WriteLine("CounterSchemeDataEventHandler.OnFormDataAddBefore");
            // This handler takes the form reference and also releases it in its own finally block;
            // the after-add handler gets its own reference from businessObjectInfo.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads values and
                // writes them back. The finally block unfreezes it even when an exception is
                // thrown.
                form.Freeze(true);

                // The document is kept in the temporaryUdo field so that OnFormDataAddAfter can
                // call AfterAdd on this same instance.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PFCounterScheme);
                ((temporaryUdo as UIUDOBean)).LoadFromForm(form, true);
                // When LoadToFormBeforeAdd returns false, SetBubbleEvent(false) cancels the add,
                // and the document's ErrorDescription fills the translated message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                // An exception is logged and also cancels the add, so the record is not written
                // when the document step fails.
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectAddError", e.Message));
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Method is run right AFTER data is added to database.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // AfterAdd receives ActionSuccess so the document can act on whether the database add
            // really succeeded.
            try
            {
                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                // The data is already written at this point, so an error can no longer cancel
                // anything. It is only logged and shown on the status bar.
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("UdoObjectAddError", e.Message);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Method is run before data is changed in database.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in a field because the paired after-update handler reuses this form,
                // unfreezes it and releases it; the before step releases it only on a cancel.
                temporaryForm = businessObjectInfo.CurrentForm;
                // On success the form is left frozen here; OnFormDataUpdateAfter unfreezes it
                // later.
                temporaryForm.Freeze(true);

                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PFCounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // A false result unfreezes the form, cancels the update and releases the form,
                // because no after-update call will follow.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception e)
            {
                // The exception path repeats the cancel path: unfreeze, log, cancel, release.
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectUpdateError", e.Message));
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Method is run right AFTER data is changed in database.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            System.Diagnostics.Debug.WriteLine("CounterSchemeDataEventHandler.OnFormDataUpdateAfter");
            // AfterUpdate gets the success flag, then LoadToForm writes the document's values back
            // into the form that is still held in temporaryForm.
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // This block sets the form's "Load" user data source to "1". If the lookup or the
                // write throws, the outer catch creates the source instead.
                try
                {
                    var ds = temporaryForm.DataSources;
                    var userDataSources = ds.UserDataSources;
                    SAPbouiCOM.UserDataSource userDataSourceForLoadDetails;
                    try
                    {
                        // Item throws when no user data source has this name, and that exception
                        // is how a missing source is detected.
                        userDataSourceForLoadDetails = userDataSources.Item("Load");
                    }
                    catch
                    {
                        // These references are released before the rethrow because the finally
                        // block below is never reached from here.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(ds);
                        throw;
                    }
                    try
                    {
                        userDataSourceForLoadDetails.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSourceForLoadDetails);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch
                {
                    // New references are fetched because the ones from the try block have already
                    // been released.
                    var ds2 = temporaryForm.DataSources;
                    var userDataSources2 = ds2.UserDataSources;
                    try
                    {
                        // Creates "Load" as a short number with length 5. After this, later
                        // updates on the same form find it through Item.
                        var userDataSourceForLoadDetails = userDataSources2.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSourceForLoadDetails.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSourceForLoadDetails);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources2);
                        Memory.ReleaseComObject(ds2);
                    }
                }
            }
            catch (Exception e)
            {
                // As with add, an error after the database change is only logged and shown, not
                // turned into a cancel.
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", e.Message);
            }
            finally
            {
                // This ends the hand-over that began in OnFormDataUpdateBefore: the form is
                // unfrozen and its reference released.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Method is run before data is deleted from database.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            System.Diagnostics.Debug.WriteLine("CounterSchemeDataEventHandler.OnFormDataDeleteBefore");
            // The form is kept in a field so that OnFormDataDeleteAfter can release it when the
            // delete goes ahead.
            temporaryForm = businessObjectInfo.CurrentForm;

            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PFCounterScheme);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // When CanDelete is false, the delete is cancelled with a translated message that
                // takes no parameter.
                if (!temporaryUdo.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
            }
            finally
            {
                // The form is released here only on a cancel; else the after-delete handler does.
                temporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Method is run right AFTER data is deleted from database.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterDelete gets the success flag. The finally block then releases the form that
            // OnFormDataDeleteBefore stored.
            System.Diagnostics.Debug.WriteLine("CounterSchemeDataEventHandler.OnFormDataDeleteAfter");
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
        /// Method is run right AFTER data is loaded to form.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            System.Diagnostics.Debug.WriteLine("CounterSchemeDataEventHandler.OnFormDataLoadAfter");
            // The document here stays local and is paired with no other handler. It is only used
            // to push values onto the form after a record loads.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ICounterScheme counterScheme = UdoFactoryClass.CreateDocument("", ObjectTypes.PFCounterScheme);
                ((counterScheme as UIUDOBean)).LoadFromForm(form);
                (counterScheme as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception e)
            {
                // RegisterErrorAndDisplay logs the error and shows it in one call. Nothing is
                // cancelled, because the load has already happened.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Returns true only when FormTypeEx equals "DORBEFEN_CtScheme", the same string as in the
        /// EnableEvent attribute. The == comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
