/*
 * Runs the counter scheme business rules when the client raises data events on the
 * DORBEFEN_CtScheme form. Each Before handler builds a new counter scheme document through the UDO
 * factory and fills it from the form. The document then checks or adjusts the form, and a refusal
 * cancels the client action with a translated message. The document is kept in the temporaryUdo
 * field so the matching After handler reports the outcome to the same object, so the Before call
 * must come first. For update and delete the form is kept in temporaryForm and released by the
 * After handler, unless the Before handler cancelled.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    [EnableEvent ("DORBEFEN_CtScheme")]
    internal partial class CounterSchemeDataEventHandler:ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form COMform = businessObjectInfo.CurrentForm;
                try
                {
                    COMform.Freeze(true);

                    // The document goes into the field rather than a local because
                    // OnFormDataAddAfter calls AfterAdd on this same object.
                    this.temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                    (temporaryUdo as UIUDOBean).LoadFromForm(COMform, true);
                    // A false result cancels the add, and the document's ErrorDescription fills in
                    // the UdoObjectAddError message.
                    if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeAdd(COMform))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {

                    // An exception is logged and also cancels the add, so a failed check cannot
                    // let the record through.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
                }
                finally
                {
                    // Runs on every path. The form is only a local here, so nothing is held for
                    // the After handler.
                    COMform.Freeze(false);
                    Memory.ReleaseComObject(COMform);
                }
            }
            catch (Exception)
            {
                // Exceptions outside the inner try, such as those from reading CurrentForm or from
                // the cleanup, reach the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to AfterAdd on the document created in OnFormDataAddBefore. Errors
        /// here are logged and shown on the status bar instead of cancelling the event.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form COMform = businessObjectInfo.CurrentForm;
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {

                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);

                }
                finally
                {
                    // Releases only the wrapper read in this handler; temporaryUdo stays set.
                    Memory.ReleaseComObject(COMform);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
                {
                try
                {
                    // Unlike add, the form goes into the temporaryForm field and stays frozen on
                    // success. OnFormDataUpdateAfter later writes the document back into it, then
                    // unfreezes and releases it.
                    temporaryForm = businessObjectInfo.CurrentForm;
                    temporaryForm.Freeze(true);
                    this.temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                    if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeUpdate(temporaryForm))
                    {
                        // When the document refuses, this handler unfreezes and releases the form
                        // itself, since the update is cancelled.
                        temporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                        Memory.ReleaseComObject(temporaryForm);
                    }
                }
                catch (Exception ex)
                {
                    // An exception gets the same cleanup as a refusal, after it is logged and the
                    // update is cancelled.
                    temporaryForm.Freeze(false);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
                    Memory.ReleaseComObject(temporaryForm);
                }
                }
                catch(Exception)
                {
                    throw;
                }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
                {
                // AfterUpdate receives ActionSuccess, then LoadToForm writes the document back
                // into the form that is still frozen.
                try
                {
                    (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                    try
                    {
                        // Sets the form's user data source Load to "1", creating it first if the
                        // form lacks it.
                        DataSource dataSources = temporaryForm.DataSources;
                        UserDataSources userDataSources = dataSources.UserDataSources;
                        UserDataSource loadDataSource;
                        try
                        {
                            // Item throws when Load does not exist. The wrappers are released and
                            // the exception rethrown, which sends control to the fallback catch
                            // below.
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
                            // All three COM wrappers are released whether or not setting the value
                            // succeeds.
                            Memory.ReleaseComObject(loadDataSource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                    catch
                    {
                        // Fallback: adds Load as a short number of size 5 and sets it to "1",
                        // which gives the same end state as the first path.
                        DataSource dataSources = temporaryForm.DataSources;
                        UserDataSources userDataSources = dataSources.UserDataSources;
                        try
                        {
                            UserDataSource loadDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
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
                catch (Exception ex)
                {

                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);

                }
                finally
                {
                    // Unfreezes and releases the form held since OnFormDataUpdateBefore, whether
                    // the update succeeded or failed.
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception)
            {
                throw;

            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
                {
                // The form is kept in the field so OnFormDataDeleteAfter can release it once the
                // delete has run.
                temporaryForm = businessObjectInfo.CurrentForm;
                this.temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                try
                {

                    temporaryForm.Freeze(true);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);

                    // When CanDelete returns false, the delete is cancelled with
                    // UdoObjectCannotDeleteThisEntry.
                    if (!temporaryUdo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // An exception while loading or checking is logged and also cancels the
                    // delete.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
               }
               finally
               {
                    temporaryForm.Freeze(false);
                    // The form is released here only when the delete was cancelled. Otherwise
                    // temporaryForm stays held for OnFormDataDeleteAfter.
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports ActionSuccess to AfterDelete on the document from OnFormDataDeleteBefore, then
        /// unfreezes and releases the form kept there.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
                {
                try
                {
                    (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {

                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // Errors are logged and shown on the status bar instead of cancelling the
                    // event.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);

                }
            finally
                {
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lets a counter scheme document adjust the form each time a record is loaded into it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form COMform = businessObjectInfo.CurrentForm;
                try
                {
                    // A local variable is used rather than the temporaryUdo field, so a load
                    // leaves any document kept between a Before and After handler untouched.
                    ICounterScheme temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme); 
                    (temporaryUdo as UIUDOBean).LoadFromForm(COMform);
                    (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(COMform);               
                }
                catch (Exception ex)
                {
                    // Load errors are logged and displayed through one call rather than shown
                    // through the status bar tools.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);   
                }
                finally
                {
                    Memory.ReleaseComObject(COMform);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restricts every handler in this class to one form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // An ordinal comparison, so any other form type, including one that differs only in
            // case, returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
