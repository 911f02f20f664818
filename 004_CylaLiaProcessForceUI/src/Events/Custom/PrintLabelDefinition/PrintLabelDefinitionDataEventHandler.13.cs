/*
 * Runs the data-event checks for forms of type "DORBEFEN_PrintLblDef". Each handler gets a print
 * label definition object from UdoFactoryClass and fills it with LoadFromForm. It then runs an
 * add, update or delete check, or writes the values back to the form. If a check fails or throws,
 * the handler shows a status-bar error and calls SetBubbleEvent(false) to cancel the action. The
 * update handlers share tempForm and tempUdo, so OnFormDataUpdateAfter relies on
 * OnFormDataUpdateBefore having run first for the same form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    internal partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while values are read and written; the finally
                // block unfreezes it even when an error occurs.
                form.Freeze(true);

                var _Udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (_Udo as API.Core.UIUDOBean).LoadFromForm(form);
                // When LoadToFormBeforeAdd returns false, its reason is read from ErrorDescription
                // and the add is cancelled.
                if (!(_Udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", _Udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // An unexpected exception also cancels the add, so no record is saved from a form
                // that could not be checked.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object are stored in tempForm and tempUdo rather than locals
                // because OnFormDataUpdateAfter reloads the form from this same object.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any error from adding the "Load" user data source is swallowed, so the reload
                // below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success and the error path, because this method
                // has no finally block.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
            try
            {
                // "Load" is set to "1" only after the reload attempt; failures here are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var _Udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (_Udo as API.Core.UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the delete may go ahead, and ErrorDescription gives
                // the reason shown to the user when it may not.
                if (!_Udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", _Udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var _Udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (_Udo as API.Core.UIUDOBean).LoadFromForm(form);
                (_Udo as API.Core.UIUDOBean).LoadToForm(form);
                // Setting OK mode after the writes makes the form appear unchanged, not edited,
                // right after a load.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load error is only reported; no event is cancelled, because the data has
                // already been loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_PrintLblDef" reach the handlers above; every other form's
            // data events pass through untouched.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
