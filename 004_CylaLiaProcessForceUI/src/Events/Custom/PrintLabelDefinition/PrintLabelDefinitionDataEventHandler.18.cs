/*
 * Handles the add, update, delete and load data events of one form type, as selected by
 * HandleEvent. Each handler gets a document from UdoFactoryClass, fills it from the form with
 * LoadFromForm, and then runs a check or writes values back to the form. When a before-event check
 * returns false or throws, the handler shows a status bar error and calls SetBubbleEvent(false) to
 * cancel the action. Update is split across two calls: OnFormDataUpdateBefore stores the form and
 * document in class members, and OnFormDataUpdateAfter reuses them.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Cast to ObjectTypes in every factory call below.
        /// </summary>
        private const int PrintLabelDefinitionObjectType = 49;
        /// <summary>
        /// HandleEvent compares this with the event's FormTypeEx.
        /// </summary>
        private const string PrintLabelDefinitionFormType = "DORBEFEN_PrintLblDef";

        public PrintLabelDefinitionDataEventHandler() { }
        /// <summary>
        /// Freezing in try and unfreezing in finally keeps the form unfrozen even when the check
        /// throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // Because of the "as" cast, a result of another type becomes null, so the next
                // line throws and the catch block cancels the add.
                IPrintLabelDefinition tempUdo = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)PrintLabelDefinitionObjectType) as IPrintLabelDefinition;
                tempUdo.LoadFromForm(tempForm);
                // A false result cancels the add, and tempUdo.ErrorDescription supplies the
                // message text.
                if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            } finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// tempForm and tempUdo are not declared here, so they are class members, which
        /// OnFormDataUpdateAfter reads later.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)PrintLabelDefinitionObjectType) as IPrintLabelDefinition;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Uses the tempForm and tempUdo set by OnFormDataUpdateBefore and does not check them for
        /// null.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Adds a one-character "Load" user data source. Any error from Add is ignored, so
                // the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            // Both the success path and the error path call Freeze(false). A reload error is shown
            // but not rethrown.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }

            try
            {
                // Sets "Load" to "1" only after the reload attempt. Errors here are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills a fresh document from the form and asks CanDelete. A false result or an exception
        /// blocks the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IPrintLabelDefinition tempUdo = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)PrintLabelDefinitionObjectType) as IPrintLabelDefinition;
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// After the form loads a record, the values are read from the form and written back
        /// through LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IPrintLabelDefinition tempUdo = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)PrintLabelDefinitionObjectType) as IPrintLabelDefinition;
                tempUdo.LoadFromForm(tempForm);
                tempUdo.LoadToForm(tempForm);
                // Setting fm_OK_MODE after writing the values puts the form back in OK mode.
                tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only shown, because an after-event has nothing to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Returns true only for the PrintLabelDefinitionFormType form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms with the DORBEFEN_PrintLblDef type are handled here.
            return businessObjectInfo.FormTypeEx == PrintLabelDefinitionFormType;
        }
    }
}
