/*
 * Reacts to item events on forms of type "720": HandleEvent filters events by that form type, and
 * after such a form loads, its layout is updated from a GoodsIssue XML file.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.SAP;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    internal class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler() {}

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form type passed here is the same "720" that HandleEvent checks, so the XML
            // update targets the forms this handler accepts.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Plain string equality, so the match is case-sensitive and every other form type
            // returns false.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
