/*
 * Before a form loads, marks the active form's unique ID under the "AddRevision" resource with the
 * value 1 when that form's type is one of two values, then continues the base handling;
 * HandleEvent accepts only the two filtered form types.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments
{
    [EnableEvent]
    [ApplyFilter("1470000048", "20004")]
    class InventoryCountingPostingAddItemsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string formUid, ref PItemEvent itemEvent)
        {
            var form = this.application.Forms.ActiveForm;
            var typeEx = form.TypeEx;
            // The test uses the active form's TypeEx, not the event's form type.
            if (typeEx == "1474000001" || typeEx == "1474000006")
            {
                var sourceUid = form.UniqueID;
                FormDataHolder.SetResource("AddRevision", sourceUid, 1);
            }
            base.OnFormLoadBefore(formUid, ref itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "1470000048" ||
                   itemEvent.FormTypeEx == "20004";
        }
    }
}
