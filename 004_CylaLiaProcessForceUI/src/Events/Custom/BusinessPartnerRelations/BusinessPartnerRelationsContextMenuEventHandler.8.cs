/*
 * Handles clicks on the relations matrix context menu after the menu action runs. The clicked
 * entry is classified, and Add or Delete goes to the relations model stored under "manager" for
 * the parent form. The form is then marked as changed. The entries it reacts to are set up by the
 * right-click initializer in this namespace.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
	[EnableEvent("DORBEFEN_BPRel")]
	internal class BusinessPartnerRelationsContextMenuEventHandler : ApplicationContextMenuEvent
	{
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
		}

		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			MatrixContextMenuManager.ContextMenuEventType type;
			type = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);

			// Any other menu type leaves both the model and the form mode untouched.
			if(type == MatrixContextMenuManager.ContextMenuEventType.Add || type == MatrixContextMenuManager.ContextMenuEventType.Delete)
			{
				//First get the model instance as we may need it inside
				var model = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;

				//Second find out what row number was clicked on, since all the actions use this
				var rowid = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

				//Third, switch on requred event
				switch (type)
				{
					case MatrixContextMenuManager.ContextMenuEventType.Add:
						model.AddBusinessPartnerRelation();
						break;
					case MatrixContextMenuManager.ContextMenuEventType.Delete:
						model.DeleteBusinessPartnerRelation(rowid);
						break;
					default:
						break;
				}

				// Moving an unchanged form from OK to update mode makes the added or deleted row
				// count as an unsaved change. Forms already in another mode keep that mode.
				if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
				{
					menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
				}

			}
		}
	}
}
