/*
 * Handles data events for one custom SAP Business One form: after a record loads, it rebuilds a
 * down-time reason document from the form and writes it back, and after an add it empties one edit
 * field.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    [ExtremeLogging(LoggingOptions.Default)]
    internal class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the form type named in the attribute are handled; any other form
            // returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the form is read and rewritten, and the finally
                // block unfreezes it even if loading throws.
                form.Freeze(true);
                var downTime =
                    UdoFactoryClass
                        .CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DownTimeReason) as IDownTimeReason;

                (downTime as UIUDOBean).LoadFromForm(form);
                (downTime as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception exception)
            {
                // The exception is not rethrown; its message goes to SetBubbleEvent with false.
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This runs after the add has completed, so only the field on the form is emptied.
            var downTimeCodeTextEdit = (businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as EditText);
            downTimeCodeTextEdit.Value = string.Empty;
        }
    }
}
