/*
 * Reacts to item events on one form: after an item it watches is validated, it passes the form's
 * values through a new bill of materials object and back onto the form; it raises the collapse
 * level of the two grids once they load; and it adjusts the layout after a resize.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.DataBinding;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
	[EnableEvent("DORBEFEN_OBOMTech")]
	public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
	{
		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Only a real change to an item listed in ItemsToValidate triggers the round trip, so
			// other edits cost nothing.
			if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
			{
				var form = itemEvent.CurrentForm;
				try
				{
					// Freezing stops repaints while the form is read and rewritten; finally always
					// unfreezes it, even after an error.
					form.Freeze(true);
					var bomDocument = (UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterial) as IBillOfMaterial);
					(bomDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
					(bomDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
				}
				catch (Exception ex)
				{
					// Errors go to the status bar instead of being rethrown.
					CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
				}
				finally
				{
					form.Freeze(false);
				}
			}

		}
		
		public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			string uid = itemEvent.ItemUID;
			if (uid.Equals("OBInptGrd", StringComparison.InvariantCultureIgnoreCase) || uid.Equals("OBOutGrd", StringComparison.InvariantCultureIgnoreCase))
			{
				var grid = itemEvent.CurrentForm.Items.Item(uid).Specific as Grid;
				// Only a level of 0 is raised to 1; any other level is kept.
				if (grid.CollapseLevel == 0)
					grid.CollapseLevel = 1;
			}
		}
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{

			// While the helper flags resize handling as disabled, both layout steps are skipped.
			if (formRestoreAdjHelper.DisableEventAfterResize) return;

			var form = base.application.Forms.Item(itemEvent.FormUID);

			formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
			formresizer.Resize(ref form);
		}
	}
}
