/*
 * Reacts to choose-from-list selections on forms of type 139 after the selection has been applied.
 * A selection from the list named by MorChooseFromListUID gathers the chosen DocEntry values and
 * passes them to AssignSalesOrders, together with the DocEntry and DocNum of the ORDR header. The
 * outcome is then shown on the status bar. A selection on item "4" uses the first chosen CardCode
 * to look up a time and write it into delTimeE. A selection from list "25" recomputes the receive
 * date and time of the affected matrix row. Exceptions are caught inside each of these branches.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Logic;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Diagnostic.Logging;
using CylaLia.ProcessForce.Logic.Others;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Resources;
using CylaLia.Core.DI.Database.UpdateService;


namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder {
	[EnableEvent("139")]
	partial class SalesOrderEventHandler : ApplicationItemEvent {
		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
			try {
				SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
				SAPbouiCOM.ChooseFromListEvent oCfl = itemEvent.CFL_Event;
				if (oCfl.ChooseFromListUID == MorChooseFromListUID) {
					if (oCfl.SelectedObjects != null) {
						try {
							List<string> MORDocEntries = new List<string>();
							for (int i = 0; i < oCfl.SelectedObjects.Rows.Count; i++) {
								// One entry per selected row, in selection order, so several
								// documents can be assigned in one pick.
								MORDocEntries.Add(oCfl.SelectedObjects.GetValue("DocEntry", i).ToString());
							}
							string salesOrderDocEntry = oForm.DataSources.DBDataSources.Item("ORDR").GetValue("DocEntry", 0).ToString();
							string salesOrderDocNumber = oForm.DataSources.DBDataSources.Item("ORDR").GetValue("DocNum", 0).ToString();
							bool result = AssignSalesOrders(MORDocEntries, salesOrderDocEntry, salesOrderDocNumber, oForm, MatrixRows[FormUID]);
							if (result)
								StatusBarTools.DisplayMessage("DORBEFEN_SalesOrderAssigningSucceeded");
							else
								StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrderAssigningError");
						}
						catch (Exception ex) {
							string msg = ex.Message;
							StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrderAssigningError");
						}
					}
				}
				else if (oCfl.ChooseFromListUID == "6") {
					#region TU
					if (itemEvent.CFL_Event.SelectedObjects != null) {
					}
					#endregion
				}

				#region delivery time
				else if (itemEvent.ItemUID == "4" && itemEvent.CFL_Event.SelectedObjects != null) {
					try
					{
						SAPbouiCOM.ComboBox oCmb = oForm.Items.Item("40").Specific as SAPbouiCOM.ComboBox;
						string code = "";
						// With no selected rows the code stays empty and the lookup still runs
						// with an empty card code.
						if (oCfl.SelectedObjects.Rows.Count > 0)
						{
							code = oCfl.SelectedObjects.GetValue("CardCode", 0).ToString();
						}
						DateTime value = Query.SchedulingQueries.GetValueOfDeliveryTime("", code);
						// MinValue and MaxValue are treated as no delivery time found, so the
						// field keeps its previous value.
						if (value != DateTime.MinValue && value != DateTime.MaxValue)
						{
							(oForm.Items.Item("delTimeE").Specific as EditText).Value = value.ToString("HHmm");
							oForm.Freeze(true);
						}
					}
					catch (Exception ex)
					{
						string msg = ex.Message;
					}
					finally
					{
						oForm.Freeze(false);
					}	

				}
				#endregion

				#region receiving time
				// This is a separate if rather than an else if, so it is checked even after one of
				// the branches above has run.
				if (oCfl.ChooseFromListUID == "25" && itemEvent.CFL_Event.SelectedObjects != null) {
					Item row = oForm.Items.Item("38");
					Matrix oMatrix = row.Specific as Matrix;
					try {
						oForm.Freeze(true);

						// The guard stays set while the row's receive cells are written and is
						// cleared in finally, even if the calculation throws.
						SetGuardDeliveryAndReceiveDateTime(true);

						int i = itemEvent.Row;
						dynamic EDDApplyValue = oMatrix.GetCellSpecific("25", i).Value;
						dynamic deliveryTime = oMatrix.GetCellSpecific("U_DelTime", i).Value;

						// Column "25" holds the date as yyyyMMdd text, and an empty value skips
						// the whole calculation.
						if (!String.IsNullOrEmpty(EDDApplyValue.ToString())) {
							SAPbouiCOM.ComboBox oCmb = oForm.Items.Item("40").Specific as SAPbouiCOM.ComboBox;
							SAPbouiCOM.EditText oEdtCardcode = oForm.Items.Item("4").Specific as SAPbouiCOM.EditText;

							// Pads the stored time and keeps the last four digits. For example,
							// 930 becomes "0000930" and then "0930", which is parsed as 09:30.
							string deliveryTimeText = String.Format("0000{0}", deliveryTime);
							deliveryTimeText = deliveryTimeText.Substring(deliveryTimeText.Length - 4);
							DateTime initDate = DateTime.ParseExact(EDDApplyValue + deliveryTimeText, "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);

							DateTime recDateTime = initDate;
							// Adding the lead time can roll the receive date forward. For example,
							// 22:00 plus four hours gives 02:00 on the next day.
							TimeSpan leadTime = Query.SchedulingQueries.GetValueOfReceiveLeadTime("", oCmb.Value, oEdtCardcode.Value, oMatrix.GetCellSpecific("24", i).Value, true, initDate);
							recDateTime += leadTime;
							oMatrix.SetCellWithoutValidation(i, "U_RecTime", recDateTime.ToString("HHmm"));
							oMatrix.SetCellWithoutValidation(i, "U_RecDate", recDateTime.ToString("yyyyMMdd"));

						}
					}
					catch (Exception ex) {
						string msg = ex.Message;
					}
					finally {
						oForm.Freeze(false);
						// Releases the COM wrappers for the matrix item and its matrix once the
						// row has been handled.
						Memory.ReleaseComObject(new object[] { row, oMatrix });
						SetGuardDeliveryAndReceiveDateTime(false);
					}
				}
				#endregion
			}
			catch {
				throw;
			}
		}
	}
}
