/*
 * Handles the SAP Business One data events (add, update, delete, load) of the "DORBEFEN_TestTempl"
 * form. Each handler creates a doTestTemplate document through UdoFactoryClass and fills it from
 * the form with LoadFromForm. It then runs one document step: a before-add or before-update check,
 * a delete check, or an after-load refresh of the form. Before-events that fail call
 * SetBubbleEvent(false, ...) with a translated message, which cancels the action, while
 * after-events only report errors. The update pair shares the tempForm and tempUdo members, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolTemplateDataEventHandler()
        {
        }
        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false or anything throws, and passes
        /// the document's ErrorDescription or the exception message into the translated text.
        /// </summary>
        public override void  OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // its items, and the finally block always unfreezes it.
                    tempForm.Freeze(true);

                    // Because tempUdo is dynamic, LoadFromForm and the other calls on the
                    // factory's result are bound at run time, so a missing member fails only when
                    // the call runs.
                    dynamic tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.doTestTemplate);
                    tempUdo.LoadFromForm(tempForm, true);

                    if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze( false);
                    // The form reference is released in finally so that it is freed on both the
                    // success and the error path.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// After an add, blanks the TemGrNmDs and TemUseDs user data sources. Their Item lookups
        /// sit outside the inner try, so a missing data source throws to the caller, but errors
        /// while clearing them are ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = null;
                tempForm = businessObjectInfo.CurrentForm;
                DataSource dataSources = tempForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource tmp = userDataSources.Item("TemGrNmDs");
                UserDataSource uds = userDataSources.Item("TemUseDs");
                try
                {

                    tempForm.Freeze(true);
                    tmp.ValueEx = "";
                    uds.ValueEx = "";

                }
                catch { }
                finally
                {
                    tempForm.Freeze(false);
                    // The references are released in reverse order of acquisition, from the two
                    // data sources back to the form.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(tmp);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Stores the form and a new document in shared members that OnFormDataUpdateAfter reads
        /// later. Unlike the add handler, it does not freeze the form, and it cancels the update on
        /// a false check or an exception.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.doTestTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));

                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the stored document back into the stored form, unfreezes it and releases it.
        /// Errors here only go to the status bar and the error log, because the update has already
        /// run.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);

                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(tempForm);
                }
                // A new form reference is taken from businessObjectInfo because the stored one has
                // just been released.
                var Businessform = businessObjectInfo.CurrentForm;
                try
                {   Businessform.Freeze(true);
                    // The form mode and the "Load" flag change only when the update succeeded, so
                    // a failed update keeps the current mode.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        Businessform.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Setting "Load" to "1" flags the form for other handlers that read
                            // this data source.
                            Businessform.DataSources.UserDataSources.Item("Load").Value = "1";
                        }
                        catch
                        {
                            // Item throws when "Load" does not exist, so this branch creates it as
                            // a short number of size 5 and then sets it.
                            Businessform.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            Businessform.DataSources.UserDataSources.Item("Load").Value = "1";
                        }
                    }
                }
                finally
                {
                    Businessform.Freeze(false);
                    Memory.ReleaseComObject(Businessform);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Cancels the delete when CanDelete on the document returns false. Otherwise it blanks
        /// TemGrNmDs and TemUseDs before the delete goes ahead, and any exception cancels the
        /// delete with the delete-error message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    dynamic tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.doTestTemplate);
                    tempUdo.LoadFromForm(tempForm, true);
                    if (!tempUdo.CanDelete()) { SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted")); }
                    else
                    {
                        DataSource dataSources = tempForm.DataSources;
                        UserDataSources userDataSources = dataSources.UserDataSources;
                        UserDataSource tmp = userDataSources.Item("TemGrNmDs");
                        UserDataSource uds = userDataSources.Item("TemUseDs");
                       
                        try
                        {
                            // Failures while clearing are swallowed, so they never block the
                            // delete.
                            tmp.ValueEx = "";
                            uds.ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(tmp);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// After a record loads, the document refreshes the form with LoadToFormAfterLoad and
        /// FormTools sets the template's controls. Errors only go to the status bar, because the
        /// load has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);

                    dynamic tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.doTestTemplate);
                    tempUdo.LoadFromForm(tempForm, true);
                    tempUdo.LoadToFormAfterLoad(tempForm);
                   
                        FormTools.SetControlsOnQCTestProtocolTemplateForm(tempForm, tempUdo);
                    // A form in view mode stays in view mode, and any other mode, such as update
                    // mode left by the control changes, is reset to OK mode.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {  tempForm.Mode = BoFormMode.fm_OK_MODE; }
                  
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the form type "DORBEFEN_TestTempl" are handled; all others are
                // passed over.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
