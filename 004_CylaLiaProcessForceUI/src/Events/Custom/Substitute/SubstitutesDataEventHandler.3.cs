/*
 * Handles the add, update, delete and load data events of forms of type "DORBEFEN_Substitute" by
 * building a substitute document through UdoFactoryClass, filling it from the form and writing its
 * result back. A Before handler that finds a problem cancels the action with SetBubbleEvent(false,
 * ...) and a translated message, while After handlers only log and show errors. Update and delete
 * keep the form and the document in the shared fields temporaryForm and temporaryUdo, so each
 * After handler relies on its Before handler having run first for the same action. COM objects
 * taken from the form are released with Memory.ReleaseComObject in finally blocks.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Search.Recipients;
using CylaLia.Core.DI.Database.MetaData;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.ChooseFromList;
using CylaLia.ProcessForce.API.Logging;
using System.Windows.Forms;
using CylaLia.Core.DI.Database.SystemTables;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.Core.ExceptionManagment;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.DesignPatterns.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.ToolForms.QA;
using CylaLia.ProcessForce.API.Items.UI.OperationInstructionItemForm;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Services.ErrorManagement;
namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    partial class  SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a new substitute document, fills it from the form, and lets LoadToFormBeforeAdd
        /// write prepared values back to the form; a false result cancels the add with the
        /// document's ErrorDescription. The document stays in temporaryUdo for OnFormDataAddAfter,
        /// but the form is released here because the After handler reads CurrentForm again.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try{
                // The freeze stops redrawing while the document writes to the form; the finally
                // block always unfreezes, even when an exception is thrown.
                form.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                ((UIUDOBean)temporaryUdo).LoadFromForm(form, true);
                bool savedToForm = ((UIUDOBean)temporaryUdo).LoadToFormBeforeAdd(form);
                if (!savedToForm)
                {
                    // Cancelling the bubble event stops the add, so the record is not saved.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", ((IUDOBean)temporaryUdo).ErrorDescription));
                }
            }catch(Exception ex){
                // An exception is logged and also cancels the add, with the exception message
                // placed in the same translated text.
                ExceptionHandler.RegisterError(ex.Message, exceptionObj: ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", ex.Message));
            }finally{
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to AfterAdd on the document kept from OnFormDataAddBefore, then
        /// clears the "ItemName" user data source. Errors from AfterAdd only reach the status bar,
        /// and the clearing still runs afterwards.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try{
                try{
                    ((UIUDOBean)temporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                }catch (Exception ex){
                    ExceptionHandler.RegisterError(ex.Message, exceptionObj: ex);
                    StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
                }
                // Any failure while clearing "ItemName", such as the source not being present, is
                // swallowed so it cannot affect the finished add.
                try
                {
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var userDataSource = userDataSources.Item("ItemName");
                    try{
                        userDataSource.ValueEx = "";
                    }finally{
                        // The objects are released in the reverse order of how they were obtained.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch {
                }
            }finally{
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// On success the form is kept in temporaryForm and left frozen until OnFormDataUpdateAfter
        /// unfreezes and releases it; only the failure paths unfreeze and release it here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try{
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);

                    ((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm, true);
                    // Runs after LoadFromForm so it works on a filled document, and before
                    // LoadToFormBeforeUpdate so its changes are part of what is written back.
                    SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);

                    bool savedToForm = ((UIUDOBean)temporaryUdo).LoadToFormBeforeUpdate(temporaryForm);
                    // A failed write-back cancels the update, and the form is released now because
                    // the After handler is not expected to use it.
                    if (!savedToForm){
                        temporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ((IUDOBean)temporaryUdo).ErrorDescription));
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                    }
            }catch(Exception ex){
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, exceptionObj: ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }


        /// <summary>
        /// Works on the document and form kept by OnFormDataUpdateBefore: AfterUpdate gets the
        /// success flag, then LoadToForm refreshes the form from the document. The "Load" user data
        /// source is then set to "2", and the finally block ends the freeze begun in the Before
        /// handler.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try{
                ((UIUDOBean)temporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)temporaryUdo).LoadToForm(temporaryForm);   
                try{
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var userDataSource = userDataSources.Item("Load");
                    try{
                        userDataSource.ValueEx = "2";
                    }finally{
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                 }
                catch{                    
                    // If reading "Load" fails, the source is created as a short number of size 5
                    // and then set to the same value.
                    var dataSources =temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try{
                        var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try{
                            userDataSource.ValueEx = "2";
                        }finally{
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }finally{
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
             }catch (Exception ex){
                    ExceptionHandler.RegisterError(ex.Message, exceptionObj: ex);
                    StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }finally{
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }



        /// <summary>
        /// Cancels the delete when CanDelete is false or an exception occurs. Otherwise it clears
        /// the form's BOM configurations and ignores any error from that step, so the delete still
        /// goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
            bool deleteCancelled = false;
            try{
                temporaryForm.Freeze(true);
                ((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm);
                if (!((IUDOBean)temporaryUdo).CanDelete())
                {
                    deleteCancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception ex){
                ExceptionHandler.RegisterError(ex.Message, exceptionObj: ex);
                deleteCancelled = true;
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }finally{
                temporaryForm.Freeze(false);
                // When the delete goes ahead, the form stays referenced in temporaryForm, because
                // OnFormDataDeleteAfter releases it.
                if (deleteCancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        

        /// <summary>
        /// Passes ActionSuccess to AfterDelete on the document built in OnFormDataDeleteBefore,
        /// then releases the form that handler kept.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try{
                ((UIUDOBean)temporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, exceptionObj: ex);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally{
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Uses a local document instead of the shared fields, because nothing carries over to a
        /// later event. The document is filled from the loaded form, writes its after-load values
        /// back, and then the form's BOM configurations are cleared. Errors are both registered and
        /// shown to the user.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try{
                ISubstitute udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                SubstituteDataManager.ClearBomConfigurations(form);
            }catch (Exception ex){
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, exceptionObj: ex);
            }finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// The form type compared here is the same string given in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the "DORBEFEN_Substitute" form type are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
