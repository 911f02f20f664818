/*
 * Handles item events for forms of type "720". HandleEvent accepts only those forms, and after one
 * loads, its layout is updated from the GoodsIssue XML file; the validate and choose-from-list
 * hooks do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    internal class GoodsIssueEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public GoodsIssueEventHandler()
        {
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Ordinal, case-sensitive match, so any other FormTypeEx value returns false.
            return (itemEvent.FormTypeEx == "720");
        }
    }
}
