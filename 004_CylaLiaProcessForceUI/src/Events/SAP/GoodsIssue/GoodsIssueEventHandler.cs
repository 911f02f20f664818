/*
 * Reacts to item events on forms whose type is "720": after a form loads, it passes that form and
 * an XML form file path to FormUpdater.UpdateFormEx, while the validate and choose-from-list hooks
 * are left empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    internal class GoodsIssueEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public GoodsIssueEventHandler() {
        }

        #endregion

        #region Methods

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml",
                "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) {
            // Accepts only events whose FormTypeEx exactly equals "720", using an ordinal,
            // case-sensitive string comparison.
            return itemEvent.FormTypeEx == "720";
        }

        #endregion
    }
}
