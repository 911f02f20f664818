/*
 * Builds the right-click menu for the DORBEFEN_TestPrp form, which has the same EnableEvent key as
 * the menu-click handler for that form. Each instance owns one ContextMenuManager that frames
 * every right-click. BeforeRightClickEx starts the setup, matrix entries and relations entries are
 * added through its CreationManager, and FinalInitializeMenu ends it. AfterRightClickEx runs once
 * the click has been processed.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
	using System;
	
	[global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrp")]
	internal partial class TestPropertyContextMenuInitializer : global::CylaLia.Core.UI.Events.ApplicationRightClickEvent
	{
		public TestPropertyContextMenuInitializer()
		{
			_contextMenuManager = new global::CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager(false);
		}

		public override void OnRightClickBefore(ref global::CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, System.String formTypeEx)
		{
			if ((formTypeEx == "DORBEFEN_TestPrp"))
			{
				global::SAPbouiCOM.Form co = eventInfo.CurrentForm;
				_contextMenuManager.BeforeRightClickEx(co, eventInfo, null);
				if ((eventInfo.ItemUID == "tstWrdMtx"))
				{
					// The matrix collection is shared static state, so it is set up on the first
					// right-click on tstWrdMtx and reused after that.
					if ((!global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized))
					{
						global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
					}
					global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
				}
				// Relations entries are offered only while the form is editable; in view mode or
				// find mode they are left out.
				if (((eventInfo.CurrentForm.Mode != global::SAPbouiCOM.BoFormMode.fm_VIEW_MODE) && (eventInfo.CurrentForm.Mode != global::SAPbouiCOM.BoFormMode.fm_FIND_MODE)))
				{
					global::CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_TestPrp", _contextMenuManager.CreationManager);
				}
				_contextMenuManager.FinalInitializeMenu(co);
			}
		}

		public override void OnRightClickAfter(ref global::CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, System.String formTypeEx)
		{
			if ((formTypeEx == "DORBEFEN_TestPrp"))
			{
				global::SAPbouiCOM.Form co = eventInfo.CurrentForm;
				_contextMenuManager.AfterRightClickEx(co);
			}
		}
	}
}
