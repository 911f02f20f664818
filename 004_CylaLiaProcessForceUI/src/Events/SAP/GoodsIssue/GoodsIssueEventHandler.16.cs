/*
 * Extends forms of type "720": HandleEvent admits only events whose FormTypeEx is "720", and after
 * such a form loads it hands the form to FormUpdater with an XML layout and the name "GoodsIssue".
 * The validate and choose-from-list hooks have empty bodies.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [CylaLia.Core.UI.Attributes.EnableEvent("720")]
    class GoodsIssueEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public GoodsIssueEventHandler()
        {
        }

        [Log(LogLevel.Debug)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log(LogLevel.Debug)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The "720" passed here matches the type code in the attribute and HandleEvent.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        [Log(LogLevel.Debug)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log(LogLevel.Debug)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // String == compares ordinally and case-sensitively, so a null FormTypeEx gives false.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
