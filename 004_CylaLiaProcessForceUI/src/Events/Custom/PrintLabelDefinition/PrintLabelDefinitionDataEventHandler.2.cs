/*
 * Checks and refreshes the user-defined object behind "DORBEFEN_PrintLblDef" forms around add,
 * update, delete and load. Each handler builds a fresh print label definition from the factory and
 * fills it from the form with LoadFromForm. It then either validates it or writes it back to the
 * form. The "before" handlers cancel the action by calling SetBubbleEvent(false) and show a
 * status-bar message when validation fails or throws. The update handlers share state:
 * OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so they must run in that order.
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
        public PrintLabelDefinitionDataEventHandler() { }

        /// <summary>
        /// Validates the form contents before they are added; a false result from
        /// LoadToFormBeforeAdd or any exception cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                // The finally block unfreezes the form on every path, including the early returns.
                currentForm.Freeze(true);

                var baseUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (baseUdo as API.Core.UIUDOBean).LoadFromForm(currentForm);
                if (!(baseUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", baseUdo.ErrorDescription);
                    // Cancelling the bubble keeps the record from being added; the message carries
                    // the object's ErrorDescription.
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
                return;
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Keeps the form and the loaded object in tempForm and tempUdo so the after-update handler
        /// can write the same object back. A failed LoadToFormBeforeUpdate or an exception cancels
        /// the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes tempUdo, as filled before the update, back into tempForm, so it depends on
        /// OnFormDataUpdateBefore having run for this update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try        // preventing from EXCEPTION "Item already Exist"
                {
                    // The empty catch lets later updates on the same form go on once "Load"
                    // already exists.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }

                try
                {
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // Freeze(false) is called on both the success and the failure path.
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }

                try
                {
                    // "Load" is set to "1" only after LoadToForm has run, whether that call
                    // succeeded or failed.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) { }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        /// <summary>
        /// Lets the delete go ahead only when CanDelete on the object loaded from the form returns
        /// true; otherwise the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);
                var basedocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (basedocument as API.Core.UIUDOBean).LoadFromForm(currentForm);

                if (!basedocument.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", basedocument.ErrorDescription);
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
                return;
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs after a record loads: it reads the form into a new object and writes that object
        /// straight back. Errors are only shown here, and nothing is cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);
                var baseUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (baseUdo as API.Core.UIUDOBean).LoadFromForm(currentForm);
                (baseUdo as API.Core.UIUDOBean).LoadToForm(currentForm);

                // Puts the form back in OK mode after LoadToForm has written to it.
                currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_PrintLblDef" reach this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
