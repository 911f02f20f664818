/*
 * Handles item events for forms of type 720 and accepts only that form type; once such a form has
 * loaded, it passes the form to FormUpdater with a GoodsIssue XML file path, while the validate
 * and choose-from-list overrides just call the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
	[EnableEvent("720")]
	class GoodsIssueEventHandler : ApplicationItemEvent
	{
		public GoodsIssueEventHandler() : base()
		{ }

        [Log(LoggingLevel.Trace)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnValidateAfter(FormUID, ref itemEvent);
		}

        [Log(LoggingLevel.Trace)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormLoadAfter(FormUID, ref itemEvent);
			FormUpdater.UpdateFormEx(itemEvent.CurrentForm, FormType, @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
		}

        [Log(LoggingLevel.Trace)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnChooseFromListAfter(FormUID, ref itemEvent);
		}

        [Log(LoggingLevel.Trace)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// The comparison is exact and case-sensitive, so any other form type string is
			// rejected.
			return itemEvent.FormTypeEx == "720";
		}
	}
}
