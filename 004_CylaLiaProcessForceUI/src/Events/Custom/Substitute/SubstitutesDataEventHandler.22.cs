/*
 * Handles data events on Substitute forms: before an add, update or delete it builds a Substitute
 * object from the form and lets that object check the data, cancelling the event with a translated
 * message through SetBubbleEvent when the check fails or throws. The matching after-event then
 * passes ActionSuccess to the same object. The before and after handlers of each pair share the
 * temporaryUdo field, and the update and delete pairs also share temporaryForm, so each
 * after-handler relies on its before-handler having run first. A load creates its own local object
 * instead. Each COM object taken from the form is released with Memory.ReleaseComObject once it is
 * no longer used.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Database.TableRegister;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.ImportExport;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core.UI;
using CylaLia.Core.Transactions;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.Core.DI.Database;
using CylaLia.Core.ImportExport.Import;

using CylaLia.Core.UI.Conditions;
using CylaLia.Core.UI.Database;
using CylaLia.ProcessForce.Scheduling.Tools;
using CylaLia.Core.ImportExport.Import.Exceptions;
using System.Linq.Expressions;
using CylaLia.Core.Database;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Imports;
using System.Data.SqlClient;
using CylaLia.Core.Tools;
using System.Data.OleDb;
using CylaLia.ProcessForce.API.Global;
using System.Timers;
using CylaLia.ProcessForce.UI.EditForms.HQLPlanning;
using CylaLia.ProcessForce.API.Language;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Global.Substitute;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    internal partial class SubstitutesDataEventHandler: ApplicationDataEvent
    {
        /// <summary>
        /// Builds a new Substitute object, fills it from the form and asks LoadToFormBeforeAdd to
        /// check it; a false result cancels the add. The object stays in temporaryUdo so
        /// OnFormDataAddAfter can report the outcome to it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // The freeze is undone in the finally block on every path, including a
                    // cancelled add or an exception.
                    form.Freeze(true);
                    temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                    (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
                    }
                }
                catch (Exception e)
                {
                    // An exception is logged and turned into a cancelled add with its message, so
                    // it does not propagate to the caller.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", e.Message));
                }
                finally
                {
                    form.Freeze(false);
                    // Here the form is released in the same method, unlike the update and delete
                    // handlers, which keep it for the after-event.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the object stored by OnFormDataAddAfter's before-step, then
        /// clears the ItemName user data source. Errors from AfterAdd are only logged and shown on
        /// the status bar, because the add itself is not cancelled at this point.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // A separate try block, so a failure in AfterAdd does not stop ItemName from
                    // being cleared.
                    try
                    {
                        (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                        StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message);
                    }
                    // Any failure while clearing ItemName, such as a form without that data
                    // source, is ignored by the empty catch below.
                    try
                    {
                        // Each COM wrapper in the chain is held in its own variable so that each
                        // one can be released.
                        DataSource dataSources = form.DataSources;
                        UserDataSources userDataSources = dataSources.UserDataSources;
                        UserDataSource dataSource = userDataSources.Item("ItemName");
                        try
                        {
                            dataSource.ValueEx = "";
                        }
                        finally
                        {
                            // Released in the reverse order of acquisition.
                            Memory.ReleaseComObject(dataSource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                    catch { }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


        /// <summary>
        /// Follows the same build and check steps as the add, but the form is kept in temporaryForm
        /// and stays frozen until OnFormDataUpdateAfter finishes with it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form and the substitute object are kept in fields because
                    // OnFormDataUpdateAfter reuses both. That handler unfreezes and releases the
                    // form, so it is released here only when the update is refused or throws.
                    temporaryForm = businessObjectInfo.CurrentForm;
                    temporaryForm.Freeze(true);
                    temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                    // Runs after LoadFromForm and before LoadToFormBeforeUpdate, so the object
                    // already holds the form's fields when SubstituteDataManager works on it and
                    // before it is checked.
                    SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);
                    if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                    {
                        temporaryForm.Freeze(false);
                        Memory.ReleaseComObject(temporaryForm);
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                    }
                }
                catch (Exception e)
                {
                    // On an exception the form is unfrozen and released here, because the update
                    // is cancelled below.
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the object stored by OnFormDataUpdateBefore, writes it back to
        /// the form with LoadToForm, and sets the "Load" user data source to "2". If the form has
        /// no "Load" data source yet, one is created.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                    // Item throws when no data source named "Load" exists. The inner catch
                    // releases uds and dss before rethrowing, so that the outer catch can fetch
                    // them again and add the source.
                    try
                    {
                        var dss = temporaryForm.DataSources;
                        var uds = dss.UserDataSources;
                        UserDataSource x;
                        try
                        {
                            x = uds.Item("Load");
                        }
                        catch
                        {
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(dss);
                            throw;
                        }
                        try
                        {
                            x.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(x);
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(dss);
                        }
                    }
                    catch
                    {
                        // The fallback creates "Load" as a short-number data source of size 5,
                        // then sets it to "2" as the first branch does.
                        var dss = temporaryForm.DataSources;
                        var uds = dss.UserDataSources;
                        try
                        {
                            var x = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                x.ValueEx = "2";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(x);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(dss);
                        }
                    }
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
                }
                finally
                {
                    // Always ends the form lifetime begun in OnFormDataUpdateBefore: the form is
                    // unfrozen and released even if AfterUpdate or LoadToForm threw.
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false or an exception occurs. Otherwise it
        /// clears the form's BOM configurations before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field and released here only when the delete is cancelled;
                // otherwise OnFormDataDeleteAfter releases it after using it.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                // Decides in the finally block whether the form is released now (delete cancelled)
                // or left for OnFormDataDeleteAfter.
                bool cancelled = false;
                try
                {
                    temporaryForm.Freeze(true);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                    if (!temporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                    }else
                    {
                        try
                        {
                            // Failures while clearing are ignored, so they never cancel a delete
                            // that CanDelete allowed.
                            SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                        }
                        catch { }
                    }                   
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    cancelled = true;
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
                }
                finally
                {
                    // The form is unfrozen here on every path, so the Freeze(false) in
                    // OnFormDataDeleteAfter acts on an already unfrozen form.
                    temporaryForm.Freeze(false);
                    if (cancelled)
                    {
                        Memory.ReleaseComObject(temporaryForm);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the object that OnFormDataDeleteBefore stored; errors are logged
        /// and shown on the status bar only. The finally block releases the form kept by
        /// OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {


            try
            {
                try
                {
                    (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
                }
                finally
                {

                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses a local Substitute object rather than temporaryUdo, since no later handler needs
        /// it. The object reads the loaded form, LoadToFormAfterLoad writes back to it, and the BOM
        /// configurations are then cleared.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    ISubstitute substitute = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                    var temp = substitute as UIUDOBean;
                    ((UIUDOBean)(temp)).LoadFromForm(form);
                    temp.LoadToFormAfterLoad(form);
                    SubstituteDataManager.ClearBomConfigurations(form);
                }
                catch (Exception e)
                {
                    // Unlike the other handlers, this one logs and displays the error in one call
                    // and has no event to cancel.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The string == comparison is ordinal and case-sensitive, so a form type differing only in
        /// letter case is not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_Substitute" are handled. This matches the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
