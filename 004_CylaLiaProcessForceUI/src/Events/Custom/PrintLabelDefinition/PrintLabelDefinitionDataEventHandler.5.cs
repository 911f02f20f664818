/*
 * Handles data events of the print label definition form. Before an add, update or delete, each
 * handler builds a fresh document object through the factory, fills it from the form and asks it
 * to validate. A rejection or exception shows a status-bar error and calls SetBubbleEvent(false)
 * to cancel the action. The update path keeps the form and document in tempForm and tempUdo, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter, which reloads that same document
 * into the form. After a load, the document writes itself back and the form is set to OK mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.UI;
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the document reads and writes form fields; the
                // finally block unfreezes on every path, including the early returns.
                form.Freeze(true);

                IPrintLabelDefinition tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cot_PrintLabelDefinition) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // A false result means the document rejected the data, and its ErrorDescription
                // supplies the message shown.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Cancelling the bubble stops the add, so nothing is saved.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
                return;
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
                // These are fields rather than locals because OnFormDataUpdateAfter reuses them;
                // if this method throws before assigning them, the after event works with whatever
                // they held from an earlier update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cot_PrintLabelDefinition) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // As with add, a false result cancels the update and reports the document's
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the "Load" user data source is ignored, for example
                // when an earlier update already added it, so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // There is no finally block here, so both the success and error branches unfreeze
                // the form themselves.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
            try
            {
                // After the reload the "Load" source is set to "1"; a failure is ignored, like the
                // add above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IPrintLabelDefinition tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cot_PrintLabelDefinition) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // Deletion is checked with CanDelete on the loaded document rather than a
                // form-based check; false cancels the delete with the document's ErrorDescription.
                if (!tempUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IPrintLabelDefinition tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cot_PrintLabelDefinition) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // Setting OK mode after writing the document back presents the loaded record as
                // unchanged.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // This runs after the load, so the error is only reported and the event is not
                // cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// This handler processes events only for forms whose FormTypeEx is exactly
        /// "DORBEFEN_PrintLblDef".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
