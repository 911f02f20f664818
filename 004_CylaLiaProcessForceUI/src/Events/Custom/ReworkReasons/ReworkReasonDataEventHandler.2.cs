/*
 * After data is loaded into a DORBEFEN_RWReasonCodes form, this handler builds a rework reason
 * document object, fills it from the form and writes it back through the after-load path. The form
 * stays frozen the whole time.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            => businessObjectInfo.FormTypeEx == "DORBEFEN_RWReasonCodes";

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var reworkReason = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ReworkReason) as API.Documents.IReworkReason;
                ((reworkReason as API.Core.UIUDOBean)).LoadFromForm(form);
                ((reworkReason as API.Core.UIUDOBean)).LoadToFormAfterLoad(form);
            }
            catch (System.Exception e)
            {
                // Any exception is not rethrown: SetBubbleEvent gets false and the exception's
                // message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezing sits in finally so that a failed load does not leave the form frozen.
                form.Freeze(false);
            }
        }
    }
}
