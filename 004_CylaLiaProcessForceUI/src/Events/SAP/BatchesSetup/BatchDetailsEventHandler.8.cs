/*
 * Tracks which item a batch setup form is working on and applies revision-code handling to its
 * batch matrix. Clicking a row in grid "35" switches the item code held by the handler and mirrors
 * it into the form's data source. Clicking matrix "3" records the batch row. The revision
 * choose-from-list is attached at form load, filtered by the selected item before it opens, and
 * written back into matrix "3" after a pick.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
	/// <summary>
	/// The attribute and HandleEvent both tie this handler to form type "41" only.
	/// </summary>
	[EnableEvent("41")]
	class BatchDetailsEventHandler : ApplicationItemEvent
	{
		public BatchDetailsEventHandler()
		{
			// Row tracking starts at the first matrix row because SAP matrix rows are 1-based.
			_CurrRow = 1;
		}

		public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// The item code is only reloaded when none is held yet, and it is read from row 1
				// of the item grid.
				if (_CurrItemCode == null || _CurrItemCode == "")
				{
					_CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                    // The data source is written before the null check, so a null code reaches
                    // SetItemCodeDs before the exception is raised.
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    if (_CurrItemCode == null)
						throw new System.Exception("GetItemCode method returns null.");
				}
			}
			catch (System.Exception ex)
			{
				// A bare throw rethrows the exception with its stack trace unchanged.
				throw;
			}
			finally
			{

			}
		}

		public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Row 0 is the column header, so header clicks are ignored.
				if (itemEvent.ItemUID == "35" && itemEvent.Row > 0)
				{
					var itemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);
					if (itemCode != null)
					{
						// If no code can be read for the clicked row, the previous item code is
						// kept, but the batch row still resets to 1.
						_CurrItemCode = itemCode;
                        BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    }

					_CurrRow = 1;
				}
				else if (itemEvent.ItemUID == "3" && itemEvent.Row > 0)
				{
					Items items = itemEvent.CurrentForm.Items;
					Item itm = items.Item("3");
					Matrix mtrx = itm.Specific as Matrix;
					// A click below the last filled row, such as row 6 when RowCount is 5, leaves
					// the tracked row unchanged.
					if (itemEvent.Row <= mtrx.RowCount)
					{
						_CurrRow = itemEvent.Row;
					}
					// The COM objects are released in the reverse order from how they were
					// obtained.
					System.Runtime.InteropServices.Marshal.ReleaseComObject(mtrx);
					System.Runtime.InteropServices.Marshal.ReleaseComObject(itm);
					System.Runtime.InteropServices.Marshal.ReleaseComObject(items);
				}
			}
			catch (System.Exception ex)
			{
				throw;
			}
			finally
			{

			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Defaults are applied only when the user actually changed the cell, not on every
				// focus change.
				if (itemEvent.ItemChanged)
				{
					if (itemEvent.ItemUID == "3")
					{
						switch (itemEvent.ColUID)
						{
							case "2":
								// An edit in column "2" of the batch matrix resets that row's
								// statuses to their defaults.
								BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
								break;
							default:
								break;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				throw;
			}
			finally
			{

			}
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				SetBubbleEvent(true);

				// A failure in the form updater is shown on the status bar and does not stop the
				// rest of the load.
				try
				{
					new ProcessForce.Tools.FormUpdater.BatchesSetupFormUpdater().UpdateForm(itemEvent.CurrentForm, "41");
				}
				catch (System.Exception ex)
				{
					Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", new object[] { ex.Message });
				}

                // The initial item comes from the topmost selected row of the grid.
                _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);

				BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);

				ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
			}
			catch (System.Exception ex)
			{
				throw;
			}
			finally
			{
				
			}
		}

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oCFL = itemEvent.CFL_Event;

                switch (oCFL.ChooseFromListUID)
                {
                    case "CFL_RevisionCode":
                        var oForm = itemEvent.CurrentForm;
                        // The list is filtered to revisions of the item selected in grid "35", or
                        // of the held item code when nothing is selected.
                        ItemRevisionsHelper.SetRevisionChooseFromListConditions(oForm, oCFL.ChooseFromListUID, this.GetSelectedItemCode(oForm));
                        break;
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
            finally
            {

            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oCFL = itemEvent.CFL_Event;
                // A list closed without a choice has no selected rows, so nothing is written.
                if (oCFL != null && oCFL.SelectedObjects != null && oCFL.SelectedObjects.Rows.Count > 0)
                {
                    string uid = "";
                    uid = oCFL.ChooseFromListUID;
                    switch (uid)
                    {
                        case "CFL_RevisionCode":
                            var oForm = itemEvent.CurrentForm;
                            // Only the first selected object is used. Its code and description
                            // fill the revision columns of the row that raised the event.
                            ItemRevisionsHelper.FillRevisionInMatrixRow(oForm, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row,
                                oCFL.SelectedObjects.GetValue("U_Code", 0), oCFL.SelectedObjects.GetValue("U_Description", 0), true);
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
            finally
            {

            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "41";
            }
            catch (System.Exception ex)
            {
                throw;
            }
            finally
            {

            }
        }

        private string GetSelectedItemCode(Form form)
        {
            var items = form.Items;
            var item = items.Item("35");
            var grid = item.Specific as Matrix;

            var dataSources = form.DataSources;
            var dbDataSources = dataSources.DBDataSources;
            var dbDataSource = dbDataSources.Item("SBDR");

            try
            {
                var nextSelectedRow = grid.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                // GetNextSelectedRow returns a 1-based matrix row, while the data source offset is
                // 0-based, so one is subtracted; with no selection the result is -1, and the item
                // code held by the handler is used instead.
                if (nextSelectedRow < 1)
                    return _CurrItemCode;
                return dbDataSource.GetValue("ItemCode", nextSelectedRow - 1);
            }
            finally
            {
                // The release runs in finally, so the COM objects are freed on both return paths.
                Core.DI.Tools.Memory.ReleaseComObject(dbDataSource, dbDataSources, dataSources, grid, item, items);
            }
        }
    }
}
