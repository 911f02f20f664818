/*
 * Handles SAP Business One data events for forms of type DORBEFEN_PrintLblDef. Before add, update
 * and delete, it builds a print label definition object from the form and checks it; if the check
 * fails, it shows a status bar error and calls SetBubbleEvent(false) to stop the event. After a
 * load, it builds the object again, writes it back to the form and puts the form in OK mode. An
 * update spans two calls that share the fields tempForm and tempUdo: the before handler fills them
 * and the after handler reads them, so the before handler must run first for the same form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    internal partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler()
            {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, showing the object's
        /// ErrorDescription. Any exception also cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the object reads and writes it. The
                // finally block unfreezes it on every path, including return and exception.
                form.Freeze(true);
                var printLabel =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as
                        IPrintLabelDefinition;
                (printLabel as UIUDOBean).LoadFromForm(form);
                if (!(printLabel as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", printLabel.ErrorDescription);
                    // Stops the pending add, so the record is not saved.
                    SetBubbleEvent(false);
                }
                return;
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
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
                // Stored in fields so that OnFormDataUpdateAfter can write this same object back
                // after the save. Unlike add and delete, this handler does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as
                          IPrintLabelDefinition;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // Shows the object's ErrorDescription and cancels the update.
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

        /// <summary>
        /// Uses the form and object that OnFormDataUpdateBefore stored. Each of its three steps has
        /// its own try, so a failure in one does not skip the others.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch lets the handler go on if adding the Load source fails.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezes the form in both the success path and the catch.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }

            try
            {
                // Sets Load to "1" only after LoadToForm has run. Errors are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var printLabel =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as
                        IPrintLabelDefinition;
                (printLabel as UIUDOBean).LoadFromForm(form);
                // Delete is decided only by CanDelete, with no LoadToFormBefore step as in add and
                // update.
                if (!printLabel.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", printLabel.ErrorDescription);
                    SetBubbleEvent(false);
                }
                return;
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var printLabel =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as
                        IPrintLabelDefinition;
                (printLabel as UIUDOBean).LoadFromForm(form);
                (printLabel as UIUDOBean).LoadToForm(form);
                // Set after LoadToForm, so the form ends in OK mode once the values are written.
                form.Mode = BoFormMode.fm_OK_MODE;
                return;
            }
            catch (System.Exception e)
            {
                // Only shows the error. The load has already happened, so nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events for forms of type DORBEFEN_PrintLblDef reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is an exact, case-sensitive string comparison.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
