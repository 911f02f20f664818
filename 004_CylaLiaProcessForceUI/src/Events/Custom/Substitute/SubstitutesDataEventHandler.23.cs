/*
 * Handles the data events of the "DORBEFEN_Substitute" form: before an add, update or delete it
 * builds a substitute document from the form's values, lets that document check or prepare the
 * form, and stops the event with a translated message when it refuses. After the event, the
 * matching handler passes the success flag to the same document. The document is kept in the field
 * temporaryUdo, and for update and delete the form is kept in temporaryForm, so each Before
 * handler must run before its After handler. Forms are frozen while they are being worked on, and
 * COM references are released in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    internal partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a new document in temporaryUdo from the form and cancels the add when
        /// LoadToFormBeforeAdd returns false; OnFormDataAddAfter later reads the same temporaryUdo.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The outer catch rethrows unchanged, so only errors outside the inner handling reach
            // the caller; the other handlers use the same pattern.
            try
            {
                // This reference is local and released in the finally, so OnFormDataAddAfter takes
                // the form again from its own event argument.
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while values are read and written; the finally
                    // unfreezes on every path, including a cancelled add.
                    currentForm.Freeze(true);
                    temporaryUdo = UdoFactoryClass.CreateDocument("",API.Core.ObjectTypes.DORBEFEN_OSUB);
                    (temporaryUdo as UIUDOBean).LoadFromForm(currentForm, true);
                    // A false result cancels the add through SetBubbleEvent(false, ...), with the
                    // document's ErrorDescription in the message.
                    if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(currentForm)){
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
                    }
                }
                catch (Exception ex){
                    // An exception also cancels the add, so the record is not saved when
                    // preparation threw.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", ex.Message));
                }
                finally
                {
                    currentForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Passes ActionSuccess to the temporaryUdo set in OnFormDataAddBefore, then empties the
        /// "ItemName" user data source.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    try
                    {
                        (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        // Errors are only shown on the status bar, because the add has already
                        // happened and can no longer be stopped.
                        StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
                    }
                    // If the form has no "ItemName" user data source, Item throws and the empty
                    // catch ignores it, so clearing the field is best effort.
                    try
                    {
                        DataSource dataSources = form.DataSources;
                        UserDataSources userDataSources = dataSources.UserDataSources;
                        UserDataSource userDatasource = userDataSources.Item("ItemName");
                        try
                        {
                            userDatasource.ValueEx = "";
                        }
                        finally
                        {
                            // The three COM wrappers are released in the reverse of the order they
                            // were taken, whether or not the assignment threw.
                            Memory.ReleaseComObject(userDatasource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                    catch 
                    { }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Like the add check, but it also moves the form's BOM configurations into the document
        /// through SubstituteDataManager before LoadToFormBeforeUpdate decides.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Kept in a field because OnFormDataUpdateAfter reuses this form and releases
                    // it, so the form is released here only when the update is stopped.
                    temporaryForm = businessObjectInfo.CurrentForm;
                    // When the update goes ahead, the form stays frozen after this method returns;
                    // OnFormDataUpdateAfter unfreezes and releases it.
                    temporaryForm.Freeze(true);
                    temporaryUdo = UdoFactoryClass.CreateDocument("",API.Core.ObjectTypes.DORBEFEN_OSUB);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                    SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);
                    if(!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm)){
                        temporaryForm.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // Does the same cleanup as the failed-check branch, so an exception also
                    // cancels the update and does not leave the form frozen.
                    temporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reports the update result to temporaryUdo, writes the document back to the form, and
        /// sets the "Load" user data source to "2".
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                    try
                    {
                        DataSource dataSources = temporaryForm.DataSources;
                        UserDataSources userDataSources = dataSources.UserDataSources;
                        // If "Load" does not exist, Item throws and the catch adds it as a short
                        // number of size 5 before setting "2", so later updates find it through
                        // Item.
                        UserDataSource userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "2";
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
                            UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                userDataSource.ValueEx = "2";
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
                catch (Exception ex)
                {
                    // Errors are only reported, because the update has already been applied.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
                }
                finally 
                { 
                    // Ends the freeze begun in OnFormDataUpdateBefore and releases temporaryForm
                    // on every path.
                    temporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception)
            {
               throw;
            }
        }
        /// <summary>
        /// Lets the document decide through CanDelete whether the delete may go ahead; when it may,
        /// the form's BOM configurations are cleared first.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field because OnFormDataDeleteAfter releases this form; this method
                // only unfreezes it.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryUdo = UdoFactoryClass.CreateDocument("",API.Core.ObjectTypes.DORBEFEN_OSUB);
                try
                {
                    temporaryForm.Freeze(true);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                    if (!temporaryUdo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                    else
                    {
                        try
                        {
                            // A failure while clearing is ignored, so it never blocks an allowed
                            // delete.
                            SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                        }
                        catch { }
                    }

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // An exception cancels the delete, just as a CanDelete refusal does.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
                }
                finally { temporaryForm.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Passes ActionSuccess to the document from OnFormDataDeleteBefore; the finally unfreezes
        /// temporaryForm once more and releases it.
        /// </summary>
        [Log]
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
                    StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
                }
                finally 
                { 
                    temporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Uses a local document that is not shared with the other handlers: it reads the loaded
        /// record, lets LoadToFormAfterLoad adjust the form, then clears the form's BOM
        /// configurations.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    ISubstitute substitute = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OSUB);
                    (substitute as UIUDOBean).LoadFromForm(currentForm);
                
                    (substitute as UIUDOBean).LoadToFormAfterLoad(currentForm);
                    
                    SubstituteDataManager.ClearBomConfigurations(currentForm);
                }
                catch (Exception ex)
                {
                    // Errors are registered and displayed, but the load itself is not stopped.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Only forms whose FormTypeEx equals "DORBEFEN_Substitute" are handled; string == is an
        /// exact, case-sensitive comparison, so any other form type returns false.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
            }
            catch (Exception)
            {
               throw;
            }
        }
    }
}
