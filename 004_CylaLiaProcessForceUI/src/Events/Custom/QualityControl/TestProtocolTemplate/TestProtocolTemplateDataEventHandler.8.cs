/*
 * Handles the data events of the "DORBEFEN_TestTempl" form for test protocol templates. Before an
 * add, update or delete, it builds a fresh template object from the form contents and runs its
 * check, cancelling the event with a translated message through SetBubbleEvent(false, ...) if the
 * check fails or throws. An update is split across two events: OnFormDataUpdateBefore stores the
 * form and template object in the tempForm and tempUdo fields, and OnFormDataUpdateAfter writes
 * that same object back into the form. After an add or a permitted delete, the TemGrNmDs and
 * TemUseDs user data sources are emptied, and after a load the template is pushed back into the
 * form and its controls are set. Most handlers freeze the form while they work, then unfreeze it
 * and release the COM references in a finally block.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Job;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Translations;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestTempl")]
    internal partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Checks a new template before it is saved. The template is created with an empty code,
        /// filled from the form, and passed to LoadToFormBeforeAdd. A false result cancels the add
        /// with the object's ErrorDescription. Any exception also cancels the add, and the
        /// exception is registered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form aForm = null;
            aForm = businessObjectInfo.CurrentForm;
            try
            {
                aForm.Freeze(true);
                ITestProtocolTemplate tempUdo = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(aForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(aForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                return;
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                // This finally block runs after both the return on success and the return on
                // cancel, so the form is always unfrozen and released.
                aForm.Freeze(false);
                Memory.ReleaseComObject(aForm);
            }
        }

        /// <summary>
        /// Empties the TemGrNmDs and TemUseDs user data sources once the record has been added; any
        /// error while setting them is swallowed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form aForm = null;
            aForm = businessObjectInfo.CurrentForm;
            // These COM objects are fetched before the try block, so an Item lookup that throws
            // leaves the handler before the form is frozen. The finally block releases them in the
            // reverse order they were obtained.
            SAPbouiCOM.DataSource dataSource = aForm.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource udsTestProtGroupName = userDataSources.Item("TemGrNmDs");
            SAPbouiCOM.UserDataSource udsCanBeUsed = userDataSources.Item("TemUseDs");
            try
            {
                aForm.Freeze(true);
                udsTestProtGroupName.ValueEx = "";
                udsCanBeUsed.ValueEx = "";
            }
            catch { }
            finally
            {
                aForm.Freeze(false);
                Memory.ReleaseComObject(udsCanBeUsed);
                Memory.ReleaseComObject(udsTestProtGroupName);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(aForm);
            }
            return;
        }

        /// <summary>
        /// Keeps the form and the template object in the tempForm and tempUdo fields rather than in
        /// locals, because OnFormDataUpdateAfter reuses them. A false result from
        /// LoadToFormBeforeUpdate, or an exception, cancels the update. Unlike the other handlers,
        /// this one does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            return;
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having run first on the same handler instance, since
        /// it writes tempUdo back into tempForm. tempForm is unfrozen on both the success path and
        /// the error path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form aForm = null;
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already been carried out at this point, so errors are only shown
                // on the status bar and registered; the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            aForm = businessObjectInfo.CurrentForm;
            try
            {
                aForm.Freeze(true);
                // Only a successful update switches the form to OK mode and sets the "Load" user
                // data source to "1".
                if (businessObjectInfo.ActionSuccess)
                {
                    aForm.Mode = BoFormMode.fm_OK_MODE;
                    // Item throws when the form has no "Load" user data source. In that case the
                    // catch block creates it as a short number of size 5 and then sets it. On
                    // later updates Item finds the source directly.
                    try
                    {
                        aForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        aForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        aForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                aForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
                Memory.ReleaseComObject(aForm);
            }
            return;
        }

        /// <summary>
        /// Cancels the delete with the DataCannotBeDeleted message when the template's CanDelete
        /// returns false. Otherwise it empties the same two user data sources as after an add and
        /// lets the delete continue.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form aForm = null;
            aForm = businessObjectInfo.CurrentForm;
            try
            {
                aForm.Freeze(true);
                ITestProtocolTemplate tempUdo = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(aForm, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // This return still runs the outer finally block, which unfreezes and releases
                    // the form.
                    return;
                }
                SAPbouiCOM.DataSource dataSource = aForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                SAPbouiCOM.UserDataSource udsTestProtGroupName = userDataSources.Item("TemGrNmDs");
                SAPbouiCOM.UserDataSource udsCanBeUsed = userDataSources.Item("TemUseDs");
                // A failure while emptying these values is ignored so that it does not block the
                // delete. The inner finally block releases the four data-source objects, and the
                // outer one releases the form.
                try
                {
                    udsTestProtGroupName.ValueEx = "";
                    udsCanBeUsed.ValueEx = "";
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(udsCanBeUsed);
                    Memory.ReleaseComObject(udsTestProtGroupName);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
                return;
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                aForm.Freeze(false);
                Memory.ReleaseComObject(aForm);
            }
        }

        /// <summary>
        /// After a record is displayed, rebuilds the template from the form, lets
        /// LoadToFormAfterLoad adjust the form, and then sets the form's controls from the template
        /// through FormTools.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form aForm = null;
            aForm = businessObjectInfo.CurrentForm;
            try
            {
                aForm.Freeze(true);
                ITestProtocolTemplate tempUdo = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(aForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(aForm);
                FormTools.SetControlsOnQCTestProtocolTemplateForm(aForm, tempUdo);
                // A form in view mode stays in view mode; any other mode is set to OK mode after
                // the load.
                if (aForm.Mode != BoFormMode.fm_VIEW_MODE)
                    aForm.Mode = BoFormMode.fm_OK_MODE;
                return;
            }
            catch (Exception ex)
            {
                // Load errors are only shown on the status bar and registered, because this
                // handler does not cancel the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                aForm.Freeze(false);
                Memory.ReleaseComObject(aForm);
            }
        }

        /// <summary>
        /// Claims only events from the "DORBEFEN_TestTempl" form type; events from other forms are
        /// left to other handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";
        }
    }

}
