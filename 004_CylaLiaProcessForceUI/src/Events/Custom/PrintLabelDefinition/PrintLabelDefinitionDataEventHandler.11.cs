/*
 * Handles add, update, delete and load data events for the form whose FormTypeEx is
 * "DORBEFEN_PrintLblDef", checking and refreshing each record through a print label definition
 * document built from the form. Each handler creates a fresh document from UdoFactoryClass and
 * fills it with LoadFromForm. Before-handlers cancel the action with SetBubbleEvent(false) when a
 * check fails or throws. OnFormDataUpdateBefore stores the form and document in tempForm and
 * tempUdo, and OnFormDataUpdateAfter reads them, so it relies on that handler having run first for
 * the same update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    #region frmPrintLabelDefinition
    internal partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze is released in finally, so the form is unfrozen whether validation
                // passes, fails or throws.
                form.Freeze(true);
                var oPrintLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPrintLabelDefinition) as IPrintLabelDefinition;
                (oPrintLabelDefinition as UIUDOBean).LoadFromForm(form);
                // A false result stops the add and shows the document's ErrorDescription under the
                // add-error message key.
                if (!(oPrintLabelDefinition as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", oPrintLabelDefinition.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                SetBubbleEvent(false);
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
                // These fields carry the form and the filled document over to
                // OnFormDataUpdateAfter.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPrintLabelDefinition) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result cancels the update, and ErrorDescription gives the reason.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // An exception from Add is ignored so that the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            // The form is unfrozen whether the reload succeeds or fails, and a failure only shows
            // a message because the update has already happened.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
            try
            {
                // The value is set after LoadToForm has finished, and an exception here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var oPrintLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPrintLabelDefinition) as IPrintLabelDefinition;
                (oPrintLabelDefinition as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the delete goes ahead, and a false result cancels it
                // with the document's ErrorDescription.
                if (!oPrintLabelDefinition.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", oPrintLabelDefinition.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the loaded record into a new document and writes it back, so the document can fill
        /// in the form's own fields.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var oPrintLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPrintLabelDefinition) as IPrintLabelDefinition;
                var uDoBean = (UIUDOBean)oPrintLabelDefinition;

                uDoBean.LoadFromForm(form);
                uDoBean.LoadToForm(form);
                // Setting OK mode after the write-back keeps the form from being treated as
                // changed by that write-back.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Only a message is shown here, because the load has already happened and there is
                // nothing to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the print label definition form reach the handlers above, and other
            // form types return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
    #endregion
}
