/*
 * Handles choose-from-list results on scrap reason code forms. When list CFL_1 returns a
 * selection, the first selected row's Code and Name are set as the reason group and group name
 * through a scrap reason bean. A form in OK mode is then switched to update mode.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
	[EnableEvent("DORBEFEN_SCReasonCodes")]
	class ScrapReasonEventHandler : ApplicationItemEvent
	{
		[Log]
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_SCReasonCodes";
		}

		[Log]
		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
				if (itemEvent.CFL_Event.SelectedObjects != null)
				{
					var form = itemEvent.CurrentForm;
					var reasonGroup = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
					var name = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);
					var scrapReasonBean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AddOn_ScrapReasons) as IScrapReasons;
					(scrapReasonBean as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
					scrapReasonBean.U_ReasonGroup = reasonGroup;
					scrapReasonBean.GroupName = name;
					(scrapReasonBean as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);

					// Update mode marks the form as changed so the new group can be saved. Forms
					// in add or find mode keep their mode.
					if (form.Mode == BoFormMode.fm_OK_MODE)
						form.Mode = BoFormMode.fm_UPDATE_MODE;
				}
		}
	}
}
