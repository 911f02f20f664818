/*
 * Routes UI events from the business-partner relations form to a relations model stored under the
 * parent form's id with the key "manager". Pressing item "1" asks that model to update, and a
 * card-code choice passes every selected code, for the event's row, to the model. Closing the form
 * clears the parent's ChildFrmID value.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events; 
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics; 

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
	[EnableEvent("DORBEFEN_BPRel")]
	class BusinessPartnersRelationEventHandler : ApplicationItemEvent
	{
		[Log()]
		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{ 
			switch (itemEvent.ItemUID)
			{
				
				case "1":
					// The as-cast yields null when the resource is missing or of another type, and
					// the update is then skipped.
					var model = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm),"manager")  as IBusinessPartnerRelationsModel;
					if (model != null)	
					{
						model.Update();
					}					
					break;
				default:
					break;
			}

		}

		[Log()]
		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.CFL_Event.SelectedObjects != null)
			{
				var cflEvent = itemEvent.CFL_Event;
				switch (cflEvent.ChooseFromListUID)
				{
					case "CFL_CardCode":
						var model = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
						List<string> cardCodes = new List<string>();
						// One card code is collected per selected row, in selection order.
						for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
						{
							cardCodes.Add(cflEvent.SelectedObjects.GetValue("CardCode", i));
						}
						model.UpdateBusinessPartnerRelation(itemEvent.Row, cardCodes);
						// Only OK mode is switched to update mode, so add or find mode is left as
						// it is.
						if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
						{
							itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
						}
						break;

					default:
						break;
				}
				
				
			}
		}

		[Log()]
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Events from other form types are not handled here.
			return itemEvent.FormTypeEx == "DORBEFEN_BPRel";
		}


		[Log()]
		public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
		{
			 var parentFormUIDString = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
			 // A blank ParentUID means there is no parent form to reset.
			 if (!string.IsNullOrWhiteSpace(parentFormUIDString))
			 {
				var parentForm = ConnectionHolder.Application.Forms.Item(parentFormUIDString).DataSources;
				 var userDataSourcdes = parentForm.UserDataSources;
				 var childUDS = userDataSourcdes.Item("ChildFrmID");
				 childUDS.Value = string.Empty;
				 // Releases the COM objects obtained above.
				 Memory.ReleaseComObject(parentForm, userDataSourcdes, childUDS);
			 }
		}
	}
}
