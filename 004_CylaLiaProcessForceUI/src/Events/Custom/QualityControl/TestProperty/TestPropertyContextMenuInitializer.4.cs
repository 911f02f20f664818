/*
 * Builds the right-click menu for the "DORBEFEN_TestPrp" form type and ignores every other form.
 * Before the menu opens, it hands the click to a ContextMenuManager and adds matrix row entries
 * when the click lands on "tstWrdMtx". It adds business-partner-relation entries unless the form
 * is in view or find mode, and then finalizes the menu. After the click, the same manager runs its
 * post-click step.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
	/// <summary>
	///     Test Property context menu initializer
	/// </summary>
	[ExtremeLogging(LogBehavior = LogBehavior.RequestDetails | LogBehavior.ExecutionTime | LogBehavior.TooSlowWarning, SlowExecutionThreshold = 500.0)]
	[EnableEvent("DORBEFEN_TestPrp")]
	internal class TestPropertyContextMenuInitializer : ApplicationRightClickEvent
	{
		public TestPropertyContextMenuInitializer()
		{
			// One manager per initializer instance, reused for every right click, so the before
			// and after handlers share its state.
			_contextMenuManager = new ContextMenuManager(false);
		}

		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			if (formTypeEx == "DORBEFEN_TestPrp")
			{
				var form = eventInfo.CurrentForm;

				_contextMenuManager.BeforeRightClickEx(form, eventInfo);
				if (eventInfo.ItemUID == "tstWrdMtx")
				{
					// The shared matrix collection is set up only on the first right click that
					// needs it.
					if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
						MatrixContextMenuManager.InitializeMatrixCollection();

					MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo,
						_contextMenuManager.CreationManager);
				}

				// Forms in view or find mode get no relation entries.
				if (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)
				{
					BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_TestPrp",
						_contextMenuManager.CreationManager);
				}
				// Runs last, after all entries that apply have been registered.
				_contextMenuManager.FinalInitializeMenu(form);
			}
		}

		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			if (formTypeEx == "DORBEFEN_TestPrp")
			{
				var form = eventInfo.CurrentForm;

				_contextMenuManager.AfterRightClickEx(form);
			}
		}
	}
}
