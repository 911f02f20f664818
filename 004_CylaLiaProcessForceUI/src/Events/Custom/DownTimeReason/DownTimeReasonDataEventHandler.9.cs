/*
 * Handles data events for the "DORBEFEN_DTReasonCodes" form. After a record loads, it builds a
 * down-time reason document from the form and writes it back to the form. After a record is added,
 * it clears the "grpCodCmb" field.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    internal class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match on the form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing holds redraws while the document reads and rewrites fields; the
                    // finally block unfreezes even when loading fails.
                    currentForm.Freeze(true);
                    // The `as` cast yields null if the factory returns another type, so the next
                    // call throws and the catch below handles it.
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTimeReason) as IDownTimeReason;
                    doc.LoadFromForm(currentForm);
                    doc.LoadToFormAfterLoad(currentForm);
                }
                catch (System.Exception ex)
                {
                    // Failures are reported through SetBubbleEvent with the exception message
                    // instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // If the item isn't an EditText, the cast gives null and the resulting exception is
            // rethrown.
            try
            {
                (businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as EditText).Value = string.Empty;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
