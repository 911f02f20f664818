/*
 * Handles context-menu clicks on the "DORBEFEN_TestPrp" form. Matrix add or delete entries insert
 * or remove a row through MatrixContextMenuManager. Business-partner-relation entries build a
 * relations model from the form's data. Menu UIDs 1281 or 1282 move focus to the "tprCodTbx" edit
 * box. OnMenuClickBefore stores the current form in mForm for those two UIDs, and OnMenuClickAfter
 * reads it back, so the focus step depends on that earlier capture.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Documents.Opinion;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionCharacteristic;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProperty;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
	[EnableEvent("DORBEFEN_TestPrp")]
	[ExtremeLogging(LogBehavior = LogBehavior.RequestDetails | LogBehavior.ExecutionTime | LogBehavior.TooSlowWarning, SlowExecutionThreshold = 500.0)]
	internal class TestPropertyContextMenuEventHandler : ApplicationContextMenuEvent
	{
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			// Only these two UIDs store the form; any other click leaves mForm as it was.
			if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
			{
				mForm = menuEvent.CurrentForm;
			}
		}
		
		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
			{
				// An empty test property document is passed so the row helper knows the object
				// type it works on, and the context menu is disposed straight after the row
				// change.
				MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoQCTestProperty) as ITestProperty);

				MatrixContextMenuManager.DisposeContextMenu(menuEvent);
			}
			else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
			{
				MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoQCTestProperty) as ITestProperty);

				MatrixContextMenuManager.DisposeContextMenu(menuEvent);
			}
			else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
			{
				// Filled from the open form so the relations model starts from the partner
				// relations currently shown there.
				var iTestProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoQCTestProperty) as ITestProperty;
				(iTestProperty as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
				
				var businessPartnerRelationsModel =
					new BusinessPartnerRelationsModel<ITestProperty, IBusinessPartnerRelations>(
						menuEvent.CurrentForm, ObjectTypes.udoQCTestProperty, iTestProperty.BusinessPartnerRelations);
				businessPartnerRelationsModel.Initialize(new List<string>{ "DORBEFEN_TPR2" });

				// Kept under the form's UniqueID with the key "manager", so later code for the
				// same form can fetch this model.
				Core.UI.Tools.FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager",
					businessPartnerRelationsModel);
			}
			else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
			{
				// Uses the form captured in OnMenuClickBefore rather than menuEvent.CurrentForm.
				FormTools.SetFocusOnEditTextItem(mForm, "tprCodTbx");
			}
		}
	}
}
