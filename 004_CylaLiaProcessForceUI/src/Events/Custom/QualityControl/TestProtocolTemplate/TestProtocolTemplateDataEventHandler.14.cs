/*
 * Checks and syncs SAP Business One form data events for the DORBEFEN_TestTempl form against a
 * test protocol template object. Before add, update and delete, a blank template is created
 * through UdoFactoryClass and filled from the form. The template then checks the data, and a
 * failure cancels the event with a translated message. The update path spans two events:
 * OnFormDataUpdateBefore stores the form and template in the fields tempForm and tempUdo, and
 * OnFormDataUpdateAfter reads and then clears them, so the before event must run first. COM
 * objects taken from the form are released in finally blocks once each handler is done.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    [Log]
    partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a new record is saved. LoadToFormBeforeAdd returning false means the
        /// template rejected the data, and its ErrorDescription becomes the shown message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the form is read. The matching Freeze(false) sits
                // in finally, so the form is unfrozen even when loading throws.
                form.Freeze(true);

                ITestProtocolTemplate testProtocolTemplate = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate); // This will load blank UDO object
                (testProtocolTemplate as UIUDOBean).LoadFromForm(form, true);
                if ((testProtocolTemplate as UIUDOBean).LoadToFormBeforeAdd(form) == false)
                {
                    // Passing false to SetBubbleEvent cancels the add, so nothing is written.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", testProtocolTemplate.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a failed check never lets the record
                // through, and the error is registered as well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After an add, the TemGrNmDs and TemUseDs user data sources are set to empty strings. Any
        /// error while setting them is swallowed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            SAPbouiCOM.DataSource dataSource = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            SAPbouiCOM.UserDataSource ds = null;
            SAPbouiCOM.UserDataSource ex = null;
            form = businessObjectInfo.CurrentForm;
            dataSource = form.DataSources;
            userDataSources = dataSource.UserDataSources;
            ds = userDataSources.Item("TemGrNmDs");
            ex = userDataSources.Item("TemUseDs");
            try
            {
                form.Freeze(true);
                ds.ValueEx = "";
                ex.ValueEx = "";
            }
            catch { }
            finally
            {
                form.Freeze(false);
                // References are released in reverse order of how they were obtained, from the two
                // data sources back up to the form.
                Core.DI.Tools.Memory.ReleaseComObject(ex);
                Core.DI.Tools.Memory.ReleaseComObject(ds);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The form and template are kept in fields rather than locals because
        /// OnFormDataUpdateAfter reuses them. Neither is released here, and the form is not frozen
        /// in this handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // False from LoadToFormBeforeUpdate cancels the update with the template's
                // ErrorDescription.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// The update-after work comes in two stages. First the template saved by
        /// OnFormDataUpdateBefore writes back into its form. Then, only if the update succeeded,
        /// the event's current form is set to OK mode and marked with Load = "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both the success and the catch paths, because the
                // finally block only releases and clears the fields.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Setting tempForm and tempUdo to null means a later update starts from what its
                // own before event stores.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
                tempUdo = null;
            }
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // ActionSuccess is checked so a failed update leaves the form mode unchanged.
                if (businessObjectInfo.ActionSuccess == true)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when no "Load" data source exists yet. The catch then adds
                        // it as a short number of size 5 and sets it. So the first successful
                        // update creates it, and later ones only set it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Before a delete, the template decides through CanDelete. False cancels the delete with a
        /// translated message. Otherwise the two user data sources are emptied and the delete goes
        /// ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolTemplate testProtocolTemplate = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (testProtocolTemplate as UIUDOBean).LoadFromForm(form, true);
                if (testProtocolTemplate.CanDelete() == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource ds = userDataSources.Item("TemGrNmDs");
                    SAPbouiCOM.UserDataSource ex = userDataSources.Item("TemUseDs");
                    try
                    {
                        ds.ValueEx = "";
                        ex.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(ex);
                        Core.DI.Tools.Memory.ReleaseComObject(ds);
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the template is filled from the form and LoadToFormAfterLoad
        /// writes its results back. Errors here are only shown on the status bar and registered;
        /// the event is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolTemplate testProtocolTemplate = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (testProtocolTemplate as UIUDOBean).LoadFromForm(form, true);
                (testProtocolTemplate as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode keeps that mode. Any other mode, such as after the template
                // has changed values, is reset to OK mode so the loaded record does not show as
                // modified.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_TestTempl are handled, matching the EnableEvent attribute
            // on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";
        }
    }
}
