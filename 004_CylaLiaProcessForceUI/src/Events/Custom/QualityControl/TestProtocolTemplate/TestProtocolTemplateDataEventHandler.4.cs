/*
 * Handles data events for the test protocol template form. Before add, update or delete, it builds
 * a test protocol template UDO from the form, lets the UDO check itself, and cancels the event
 * with a translated message when the check fails. After add it clears two user data sources, and
 * after load it writes UDO data back and sets up the controls. The update handlers share state:
 * the before handler stores the form and UDO in the tempForm and tempUdo fields, and the after
 * handler reuses them. HandleEvent limits all of this to DORBEFEN_TestTempl forms.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UserObjects;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

using System;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    internal partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// On Form Data Add (before)
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This COM reference is owned by this method and is released in the finally block,
            // even when the add is cancelled.
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the UDO reads it, and the finally
                // block always undoes it.
                tempForm.Freeze(true);
                // An empty first argument gives a fresh UDO for the template object type, which is
                // then filled from the current form values.
                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate tempUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocolTemplate);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // LoadToFormBeforeAdd returning false means the UDO rejected the add; its
                // ErrorDescription becomes the text shown to the user.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    // Passing false to SetBubbleEvent stops the add from going ahead.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, so an unexpected failure never lets a
                // half-checked record be saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// On Form Data Add (after)
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These COM references are taken outside the try block and released in the finally
            // block in the reverse order they were obtained.
            Form tempForm = businessObjectInfo.CurrentForm;
            DataSource dataSource = tempForm.DataSources;
            UserDataSources userDatasource = dataSource.UserDataSources;
            UserDataSource userDatasourceName = userDatasource.Item("TemGrNmDs");
            UserDataSource userDatasourceAssignedTo = userDatasource.Item("TemUseDs");
            try
            {
                tempForm.Freeze(true);
                // Clearing both user data sources after a successful add leaves the form without
                // the values entered for the record just saved.
                userDatasourceName.ValueEx = "";
                userDatasourceAssignedTo.ValueEx = "";
            }
            catch 
            { }
            finally
            {
                // Errors while clearing are ignored; the form is still unfrozen and every
                // reference is released.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(userDatasourceAssignedTo);
                Memory.ReleaseComObject(userDatasourceName);
                Memory.ReleaseComObject(userDatasource);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// On Form Data Update (before)
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler does not freeze the form or release it, because the form and UDO stay
            // in fields for OnFormDataUpdateAfter to use.
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // The UDO is kept in the tempUdo field so the after handler can write its state
                // back without rebuilding it from the form.
                tempUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocolTemplate);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // LoadToFormBeforeUpdate returning false cancels the update, and the UDO's
                // ErrorDescription is shown to the user.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the update and is recorded through ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// On Form Data Update (after)
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This block uses the tempUdo and tempForm fields, so it depends on
            // OnFormDataUpdateBefore having run for the same update.
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success path and the error path.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // The update has already happened at this point, so a failure here is only shown
                // on the status bar and nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            // This is a fresh COM reference from the event info, separate from the tempForm field,
            // and it is released in the finally block below.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The mode and the Load flag change only when the update succeeded.
                if (businessObjectInfo.ActionSuccess == true)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Setting Item("Load") throws if no user data source of that name exists
                        // yet, and the catch block then creates it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // The new source is a short number of size 5, and the value "1" is then
                        // written just as in the try block.
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Delete is refused when the UDO built from the form reports that it cannot be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate tempUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocolTemplate);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning here still runs the outer finally block, so the form is unfrozen
                    // and released.
                    return;
                }

                // These references are released in the inner finally block, while the form itself
                // is released in the outer one.
                DataSource dataSource = tempForm.DataSources;
                UserDataSources userDatasource = dataSource.UserDataSources;
                UserDataSource userDatasourceName = userDatasource.Item("TemGrNmDs");
                UserDataSource userDatasourceAssignedTo = userDatasource.Item("TemUseDs");
                try
                {
                    // The two user data sources are cleared before the delete goes ahead, and any
                    // error while clearing is ignored.
                    userDatasourceName.ValueEx = "";
                    userDatasourceAssignedTo.ValueEx = "";
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(userDatasourceAssignedTo);
                    Memory.ReleaseComObject(userDatasourceName);
                    Memory.ReleaseComObject(userDatasource);
                    Memory.ReleaseComObject(dataSource);
                }
                
            }
            catch (Exception e)
            {
                // An exception also cancels the delete.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The UDO is read from the newly loaded form and then writes its after-load data
                // back to the same form.
                var tempUdo = (API.Core.UIUDOBean)API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                tempUdo.LoadFromForm(form, true);
                tempUdo.LoadToFormAfterLoad(form);

                // The control setup works from the same UDO instance that has just been filled
                // from the form.
                FormTools.SetControlsOnQCTestProtocolTemplateForm(form, (API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)tempUdo);

                // A form in view mode stays in view mode; any other mode becomes OK mode after the
                // values above have been written.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // Load errors are only shown and recorded, because this after-load event has
                // nothing to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handle Event
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool success = true;
            // Only events from forms of type DORBEFEN_TestTempl are handled; events from every other
            // form type are ignored.
            success = (businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl");
            return success;
        }
    }
}
