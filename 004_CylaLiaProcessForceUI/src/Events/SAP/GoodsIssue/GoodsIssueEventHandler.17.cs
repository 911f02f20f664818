/*
 * Handles item events for forms of type "720": HandleEvent admits only those forms, and after such
 * a form loads it is updated from an XML form file; the validate and choose-from-list hooks do
 * nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    /// <summary>
    /// The form type given here matches the string tested in HandleEvent and passed to
    /// UpdateFormEx.
    /// </summary>
    [EnableEvent("720")]
    internal class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler()
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
                    {
                    }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
                    {
                // Runs only after load, passing the current form, its type, an XML path beginning
                // with a backslash, and a "GoodsIssue" label.
                FormUpdater.UpdateFormEx(
                    itemEvent.CurrentForm,
                    "720",
                    "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml",
                    "GoodsIssue");
            }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
                    {
                    }

        public override bool HandleEvent(ref PItemEvent itemEvent)
                    {
                // String == is an exact, case-sensitive match; a null FormTypeEx yields false
                // without throwing.
                return itemEvent.FormTypeEx == "720";
            }
    }
}
