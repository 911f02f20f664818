/*
 * Handles SAP Business One UI events for the CT_BinAllocReceipt form, where picked receipt
 * quantities are spread over bin locations. Most handlers read the BinUIAllocation model through
 * PickReceiptBinController and change the bin list of the current picked entry,
 * DocumentRows[CurrentPosition].Picked[PickedCurrentPosition]. They then call ReloadForm and put
 * the form in update mode. That update mode matters because pressing item "1" only writes back
 * through UpdatePickLReceipt when the form is in update mode. Bins arrive from a choose-from-list,
 * the data selector or the automatic-allocation combo, and closing the form calls ClearParentUDS.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;
using Matrix = SAPbouiCOM.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
	[EnableEvent("CT_BinAllocReceipt")]
	[ApplyFilter("CT_BinAllocReceipt")]
	internal class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
	{
		public PickReceiptBinAllocationsEventHandler()
		{
			InitializeFormResizeInfo();
		}

		public void InitializeFormResizeInfo()
		{
			// The layout XML path is built from Environment.CurrentDirectory, so it depends on the
			// process working directory rather than the assembly location. OnFormResizeAfter uses
			// this layout.
			formresizer = new FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Claims only events whose FormTypeEx is CT_BinAllocReceipt, the same type named in
			// the class attributes.
			bool result = itemEvent.FormTypeEx == "CT_BinAllocReceipt";
			return result;
		}

		/// <summary>
		/// Pairs with OnItemPressedBefore. The before handler shows the pressed image and moves UP
		/// or DOWN. This after handler restores the plain triangle image and calls Move with
		/// Direction.NONE.
		/// </summary>
		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "up")
			{
				(itemEvent.CurrentForm.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE";
				PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
			}
			if (itemEvent.ItemUID == "down")
			{
				(itemEvent.CurrentForm.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE";
				PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
			}
		}

		public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		/// <summary>
		/// The choose-from-list result is ignored in find mode and for any list other than
		/// CFL_Bins.
		/// </summary>
		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;

			ChooseFromListEvent oCFLEvento = (ChooseFromListEvent)itemEvent.CFL_Event;

			if (oCFLEvento != null && oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
				if (form.Mode != BoFormMode.fm_FIND_MODE)
				{
					if (oCFLEvento.ChooseFromListUID == "CFL_Bins")
					{
						// Only the AbsEntry of selected row 0 is taken, even if the list returned
						// several rows.
						List<int> values = new List<int>();
						values.Add(oCFLEvento.SelectedObjects.GetValue("AbsEntry", 0));
						// Matrix rows are 1-based and the controller index is 0-based, so a choice
						// made on row 3 is added at index 2.
						PickReceiptBinController.AddBins(form, values, itemEvent.Row - 1);
					}
				}
		}

		public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
		{
			if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
			{
				// An empty selection returns before the form is looked up or frozen.
				if (evargs.Values.Count == 0)
					return;
				Form form;
				try
				{
					// If the form UID no longer exists, Forms.Item throws and the selection is
					// dropped silently.
					form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
				}
				catch
				{
					return;
				}
				try
				{
					form.Select();
					// The freeze is released in finally, so the form is not left frozen if AddBins
					// or the Int32 conversion throws.
					form.Freeze(true);
					// Every selected value must carry an AbsEntry convertible to Int32; otherwise
					// Convert.ToInt32 throws out of this handler.
					List<int> values = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();

					PickReceiptBinController.AddBins(form, values, evargs.Row - 1);

					// Add mode is kept as it is; any other mode becomes update so that the later
					// press on "1" saves the change.
					if (form.Mode != BoFormMode.fm_ADD_MODE)
						form.Mode = BoFormMode.fm_UPDATE_MODE;
				}
				finally
				{
					form.Freeze(false);
				}
			}
		}

		public override void OnDataSelectionAfter(String FormUid, SortedList<int, Dictionary<String, object>> data)
		{
			// This overload runs only while DataSelectorHolder holds a form UID. The form itself
			// is looked up by the FormUid parameter.
			String formUid = DataSelectorHolder.FormUid;
			if (!String.IsNullOrEmpty(formUid))
			{
				Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
				if (form.TypeEx == "CT_BinAllocReceipt")
				{
					try
					{
						form.Freeze(true);
						// Only the entry with the smallest key in the SortedList is used. Its
						// BinCode is written to column 1, row 0 of dtBinAlloc before the bins
						// matrix is reloaded from that table.
						if (data.Count > 0 && data[data.Keys[0]].Count > 0)
						{

							form.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (String)data[data.Keys[0]]["BinCode"]);
							(form.Items.Item("mtxBins").Specific as Matrix).LoadFromDataSourceEx();
							if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
								form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
						}
					}
					catch (Exception ex)
					{
						// Errors are shown in a dialog instead of propagating.
						ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showDialog: true, exception: ex);
					}
					finally
					{
						form.Freeze(false);
						// The selector form and holder are disposed on every path, including after
						// an error, so the next selection starts from an empty holder.
						DataSelectorForm.Dispose();
						DataSelectorHolder.Dispose();
					}
				}
			}

		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Recalculation happens only when a cell in the Alloc column actually changed; the
			// 1-based row is passed as 0-based.
			if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
				PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
		}

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "up")
			{
				(itemEvent.CurrentForm.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE_PRESSED";
				PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.UP);
			}
			if (itemEvent.ItemUID == "down")
			{
				(itemEvent.CurrentForm.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE_PRESSED";
				PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
			}
			if (itemEvent.ItemUID == "btnClAlloc")
			{
				BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
				// Clearing sets Allocated to 0 on every bin of the current picked entry but keeps
				// the bin rows themselves.
				allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
				PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
				itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
			}
			// Writing back happens in the before event of "1", ahead of the form's own handling of
			// that button, and only in update mode.
			if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
				PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
		}

		public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
		{
			PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
		}

		public override void OnComboSelectAfter(String FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;

			// Every combo choice below rewrites only the current picked entry.
			ButtonCombo btn = form.Items.Item("btnAlloc").Specific;
			String val = (btn.Selected.Value).Trim();

			BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

			// No catch here, so a thrown message propagates to the caller. The finally still
			// rebuilds the combo.
			try
			{

				if (val.Equals("Remain"))
				{
					// A first bin with AbsEntry 0 is an entry without a real bin, so the remaining
					// quantity has nowhere to go.
					if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
						throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");

					// The remainder is added to whatever the first bin already holds. For example,
					// a first bin with Allocated 6 and RemainingQuantity 4 ends at 10.
					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
					PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
					itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
				}
				if (val.Equals("DefaultBin"))
				{
					int defaultBin = ItemUtils.GetDefaultItemBinLocationForWarehouse(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
					if (defaultBin == 0)
						throw new Exception(String.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
					// RemoveAll drops every entry with AbsEntry 0 or above, including empty
					// entries; only entries with negative AbsEntry survive. The default bin then
					// takes the full picked Quantity.
					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
					BinUIAllocationBins newAlloc = new BinUIAllocationBins();
					newAlloc.BinAbsEntry = defaultBin;
					newAlloc.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newAlloc);

					// An empty BinUIAllocationBins is appended after the real bins, as in the
					// other automatic options.
					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

					PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
					itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
				}
				if (val.Equals("LastBin"))
				{
					int lastBin = ItemUtils.GetItemLastBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
					if (lastBin == 0)
						throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
					// This follows the same rebuild as the default-bin option, but with the bin
					// returned by the last-bin lookup.
					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
					BinUIAllocationBins newAlloc = new BinUIAllocationBins();
					newAlloc.BinAbsEntry = lastBin;
					newAlloc.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newAlloc);

					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

					PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
					itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
				}
				if (val.Equals("CurrentBin"))
				{
					List<int> currentBins = ItemUtils.GetItemCurrentBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
					if (currentBins.Count == 0)
						throw new Exception("No item on any bin location");
					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
					// Each found bin is added with 0 allocated. Afterwards BinAllocations[0]
					// receives the whole Quantity. For example, bins 5 and 8 with Quantity 12 give
					// bin 5 = 12 and bin 8 = 0, provided no negative-AbsEntry entry survived the
					// RemoveAll and sits at index 0.
					currentBins.ForEach(binAbsEntry => { BinUIAllocationBins newAlloc = new BinUIAllocationBins(); newAlloc.BinAbsEntry = binAbsEntry; newAlloc.Allocated = 0; allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newAlloc); });
					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

					PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
					itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
				}
				if (val.Equals("CurrentAndHistorical"))
				{
					List<int> currentBins = ItemUtils.GetItemCurrentAndHistoricalBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
					if (currentBins.Count == 0)
						throw new Exception("No item on any bin location");
					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
					// This follows the same fill as the current-bin option, using the combined
					// current and historical bin list.
					currentBins.ForEach(binAbsEntry => { BinUIAllocationBins newAlloc = new BinUIAllocationBins(); newAlloc.BinAbsEntry = binAbsEntry; newAlloc.Allocated = 0; allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newAlloc); });

					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

					allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

					PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
					itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
				}


			}
			finally
			{
				ResetButton(btn);
			}
		}



		private void ResetButton(ButtonCombo btn)
		{
			// Values are removed by index 0 until none are left, because removing shifts the
			// remaining indexes down.
			while (btn.ValidValues.Count > 0)
				btn.ValidValues.Remove(0, BoSearchKey.psk_Index);

			btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
			btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
			btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
			btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
			btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
			btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));

			// DescriptionOnly shows the translated texts instead of the keys that
			// OnComboSelectAfter compares against.
			btn.ExpandType = BoExpandType.et_DescriptionOnly;
		}

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ColUID == "bin")
			{
				// The menu is activated first and the form that opens is taken as the active form.
				// If that form is not of the expected type, the method returns and the link press
				// proceeds normally.
				CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1611").Activate();
				Form bin = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

				if (bin.Type != 1470000002)
					return;
				try
				{
					bin.Freeze(true);
					bin.Mode = BoFormMode.fm_FIND_MODE;
					BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
					((EditText)bin.Items.Item("1470000031").Specific).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
					// After the bin code is put into the search field in find mode, clicking this
					// item runs the search.
					bin.Items.Item("1470000004").Click(BoCellClickType.ct_Regular);
				}
				finally
				{
					bin.Freeze(false);
					// Stopping the bubble in finally suppresses the default link action once this
					// handler has taken over, even if the search steps fail.
					base.SetBubbleEvent(false);
				}
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{


			Form form = itemEvent.CurrentForm;
			// A hidden form is not resized.
			if (form.Visible)
				this.formresizer.Resize(ref form);
		}
	}
}
