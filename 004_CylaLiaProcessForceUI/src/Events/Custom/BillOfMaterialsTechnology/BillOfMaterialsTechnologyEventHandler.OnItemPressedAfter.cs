/*
 * Handles the after-press item event for this form by routing each pressed item ID to its handler.
 * The handlers add, remove or clear entries in the IN and OUT selection lists, toggle time
 * calculation on the two selection grids, and set whether the cycle-capacity cell is editable in
 * the operation-resource grid. SwitchPanel runs last, except when a header click on the cycles
 * column returns early.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
	public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
	{
		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			var form = itemEvent.CurrentForm;
			switch (itemEvent.ItemUID)
			{
				case "AddInBtn":
					form = itemEvent.CurrentForm;
					AddItemToSelectedItemsIN(form);
					break;
				// Each picture-box case does the same work as its button twin and then reassigns
				// its image. The image path is built from the process working directory, so it
				// resolves only if that directory holds UI\Images.
				case "AddInPct":
					form = itemEvent.CurrentForm;
					AddItemToSelectedItemsIN(form);
					((PictureBox)form.Items.Item("AddInPct").Specific).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add.bmp");
					break;
				case "AddOutBtn":
					form = itemEvent.CurrentForm;
					AddItemToSelectedItemsOUT(form);
					break;
				case "AddOutPct":
					form = itemEvent.CurrentForm;
					AddItemToSelectedItemsOUT(form);
					((PictureBox)form.Items.Item("AddOutPct").Specific).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add.bmp");
					break;
				case "DelInBtn":
					form = itemEvent.CurrentForm;
					DelItemToSelectedItemsIN(form);
					break;
				case "DelInPct":
					form = itemEvent.CurrentForm;
					DelItemToSelectedItemsIN(form);
					((PictureBox)form.Items.Item("DelInPct").Specific).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del.bmp");
					break;
				case "DelOutBtn":
					form = itemEvent.CurrentForm;
					DelItemToSelectedItemsOUT(form);
					break;
				case "DelOutPct":
					form = itemEvent.CurrentForm;
					DelItemToSelectedItemsOUT(form);
					((PictureBox)form.Items.Item("DelOutPct").Specific).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del.bmp");
					break;
				case "ClrInBtn":
					form = itemEvent.CurrentForm;
					ClarSelectedInItems(form);
					break;
				case "ClrOutBtn":
					form = itemEvent.CurrentForm;
					ClarSelectedOutItems(form);
					break;
				case "OBSelInGrd":
				case "OBSelOutGr":
					// Both selection grids share the U_InTimeCalc column. Row -1 is a header
					// click, so it is ignored here.
					if (itemEvent.ColUID == "U_InTimeCalc" && itemEvent.Row >= 0)
					{
						TimeCalculationCbChecked(FormUID, itemEvent);
					}
					break;
				case "OprRscGrd":
					if (itemEvent.ColUID.Equals("U_HasCycles"))
					{
						var row = itemEvent.Row;
						var grid = form.Items.Item(itemEvent.ItemUID).Specific as Grid;
						// A header click leaves the method at this point, which skips SwitchPanel
						// as well.
						if (row == -1)
						{
							return;
						}
						else
						{
							var table = grid.DataTable;
							var cycle = table.GetValue("U_HasCycles", grid.GetDataTableRowIndex(row)) == "Y";
							var capPos = GetGridColumnNumber(grid, "U_CycleCap");
							// The flag is read from the data table row the grid row shows (they
							// differ once the grid is sorted). SetCellEditable counts grid rows
							// from 1 while the event row counts from 0, so the row is shifted by
							// one here; the cycle-capacity cell is editable only when U_HasCycles
							// reads "Y".
							grid.CommonSetting.SetCellEditable(row + 1, capPos, cycle);
						}
					}
					break;
			}

			// This also runs for item IDs that match no case.
			SwitchPanel(ref itemEvent);
		}
	}
}
