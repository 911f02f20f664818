/*
 * Helps fill a manufacturing order with three routines. GetSalesOrdersConditions runs a query and
 * turns its DocEntry column into an OR-chained SAP UI condition set. LoadSalesOrdersToMor copies
 * rows picked in a data selector into the order's sales order lines, skipping lines already linked
 * and inserting new rows after the clicked row. CreateOperationsReceipt queries receipt items for
 * chosen order lines, splits them by type into two line lists keyed by the order, runs the pick
 * receipt action, then opens the created receipt and reopens the order form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.CrystalReport;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.MenuEvents;
using CylaLia.Core.UI.Events.NestedEvents;
using CylaLia.Core.UI.Events.SAPEvents;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt;
using CylaLia.ProcessForce.API.Actions.Recalculate;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UDF;
using CylaLia.ProcessForce.API.UDF.Enums;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Controls;
using CylaLia.ProcessForce.API.UI.Panels;
using CylaLia.ProcessForce.API.UI.Panels.ManufacturingOrder;
using CylaLia.ProcessForce.UDF.CustomMenu;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterial;
using CylaLia.ProcessForce.UI.Events.Custom.PickAndPack;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.API.Actions.ManufacturingOrders;
using Diagnostics=PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.MachineTimeEvent;
using Windows = System.Windows;
using CylaLia.ProcessForce.UI.Events.Custom.JobCosting;
using CylaLia.ProcessForce.API.Actions.Backflush;
using CylaLia.Core.DataBinding.AttachedProperties.ByIDAttachedProperties;
using CylaLia.ProcessForce.API.Events.MenuEventArgs.ManufacturingOrder;
using UDOactionsCT = CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt.ActionsCT;
using CylaLia.ProcessForce.UADRC;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
	[EnableEvent("DORBEFEN_ManufacOrd")]
	internal class ManufacturingOrderEventHandler : ApplicationItemEvent
	{
		static public Conditions GetSalesOrdersConditions(string query)
		{
			// Every branch below adds at least one condition to this collection before returning
			// it.
			Conditions conditions = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
			QueryManager qm = new QueryManager();
			qm.CommandText = query;
			using (CTRecordset rs = qm.Execute())
			{
				int RecordCount = rs.RecordCount;

				// With no rows, one DocEntry condition with an empty value is returned, so the set
				// is never empty.
				if (RecordCount == 0)
				{
					SAPbouiCOM.Condition c = conditions.Add();
					c.Alias = "DocEntry";
					c.Operation = BoConditionOperation.co_EQUAL;
					c.CondVal = "";
					return conditions;
				}
				// Iterate through the query result and extract each line details
				for (int i = 0; i < RecordCount; i++)
				{
					SAPbouiCOM.Condition c = conditions.Add();
					// Brackets wrap each condition and the whole chain. With three rows, the first
					// opens two and closes one, the middle opens and closes one, and the last
					// opens one and closes two, giving ((A) OR (B) OR (C)). A single row opens and
					// closes two.
					c.BracketOpenNum = 1;
					if (i == 0)
						++c.BracketOpenNum;

					c.Alias = "DocEntry";
					c.Operation = BoConditionOperation.co_EQUAL;
					c.CondVal = rs.Fields.Item("DocEntry").Value.ToString();
					c.BracketCloseNum = 1;
					// Only the last condition gets no OR relationship, which ends the chain.
					if (i == RecordCount - 1)
						++c.BracketCloseNum;
					else
						c.Relationship = BoConditionRelationship.cr_OR;

					// The loop counts up to RecordCount instead of checking for the end, so
					// MoveNext must run on every pass.
					rs.MoveNext();
				}
				return conditions;
			}
		}

		 /// <summary>
		 /// Does nothing when the selection is empty.
		 /// </summary>
		 private void LoadSalesOrdersToMor(IManufacturingOrder udo, DataSelectotEventArgs salesOrders)
		{
			if (!salesOrders.Values.Any()) return;
			// Row from the event args is one higher than the index SetCurrentLine takes.
			var currentRow = salesOrders.Row - 1;
			udo.SalesOrders.SetCurrentLine(currentRow);
			var selectedOrdersCount = salesOrders.Values.Count;
			int i = 1;
			foreach (KeyValuePair<int, Dictionary<string, object>> rs in salesOrders.Values)
			{
				var soDocEntry = (int)rs.Value["DocEntry"];
				var soDocNum = rs.Value["DocNum"].ToString();
				var soLineNum = (int)rs.Value["LineNum"];

				// A selection matching a filled line on DocEntry, DocNum and LineNum is reported
				// on the status bar and skipped without using a row.
				if (udo.SalesOrders.Any(x =>
					x.IsRowFilled() && x.U_DocEntry == soDocEntry && x.U_DocNo == soDocNum &&
					x.U_LineNo == soLineNum))
				{
					CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
						Translation.GetTranslatedMessage("DORBEFEN_SalesOrderSelector_EntryIsAlreadyAssignedError") +
						" DocNum " + soDocNum, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
					// i counts selections, not written rows. Because currentRow does not advance,
					// the next selection fills the same line.
					i++;
					continue;
				}

				udo.SalesOrders.U_DocEntry = soDocEntry;
				udo.SalesOrders.U_DocNo = soDocNum;
				udo.SalesOrders.U_LineNo = soLineNum;
				udo.SalesOrders.U_ItemCode = rs.Value["ItemCode"].ToString();
				udo.SalesOrders.U_ItemName = rs.Value["Dscription"].ToString();
				udo.SalesOrders.U_Quantity = (Double)rs.Value["InvQty"];
				udo.SalesOrders.U_WhsCode = rs.Value["WhsCode"].ToString();
				udo.SalesOrders["LineNum2"] = (int)rs.Value["Line"];
				var sourceSaleOrder = udo.SalesOrders as ManufacturingOrderSalesOrders;
					sourceSaleOrder.InventoryQuantityUDS = (double)rs.Value["Quantity"];
				sourceSaleOrder.LinkedFromMRPUDS = Translation.GetTranslatedMessage("No");
				currentRow++;
				// A row is inserted after the one just filled only while selections remain; with
				// three selections, rows are added after the first and second only.
				if (i < selectedOrdersCount)
				{
					udo.SalesOrders.AddRowAtPos(currentRow);
					udo.SalesOrders.SetCurrentLine(currentRow);
				}
				i++;
			}
			// Ends on the last line and appends a blank one if that line is filled.
			udo.SalesOrders.SetCurrentLine(udo.SalesOrders.Count - 1);
			if (udo.SalesOrders.IsRowFilled()) udo.SalesOrders.Add();
		}

		
		/// <summary>
		/// MorEntry and Line pick which lines the query returns, while udo's DocEntry keys both
		/// dictionaries and the action.
		/// </summary>
		internal static void CreateOperationsReceipt(int MorEntry, IEnumerable<int> Line, IManufacturingOrder udo, SAPbouiCOM.Form frm)
		{
			var Action = (ICreatePickReceiptForProductionReceiptInternal)UdoFactoryClass.CreateAction(UDONames.PickReceiptActionName,ActionType.DoAction);
			var Documents = new Dictionary<int, List<int>>();
			var Operations = new Dictionary<int, List<int>>();
			var lines = new List<Tuple<string, int>>();
			using (var rs = Query.PickAndPackQueries.GetReceiptItemsFromOperations(UDONames.PickReceiptActionName,MorEntry,Line))
			{
				for (int i = 0; i < rs.RecordCount; i++)
				{
					lines.Add(new Tuple<string, int>((string)rs.Fields.Item("Type").Value, (int)rs.Fields.Item("U_LineNum").Value));
					rs.MoveNext();
				}
			}
			// SC lines go to Operations and CP lines to Documents.
			var scLines = lines.Where(p => p.Item1 == "SC").Select(k => k.Item2).ToList();
			Operations.Add(udo.DocEntry, scLines);
			var cpLines = lines.Where(p => p.Item1 == "CP").Select(k => k.Item2).ToList();
			// An empty list is given 999999999 so neither list passed on is empty. scLines is the
			// same list object already stored in Operations, so that entry sees the added value
			// too.
			if (!cpLines.Any()) cpLines.Add(999999999);
			if (!scLines.Any()) scLines.Add(999999999);
			Documents.Add(udo.DocEntry, cpLines);
			Action.AddManufacturingOrderDocEntry(udo.DocEntry);
			Action.ReceiptType = PickOrderdReceiptType.OrderedReceipt;
			Action.OmmitHeader = true;
            object result = Action.DoAction(Documents, Operations);
			//Update StatusBar with message and duration
			CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Manufacturing_Order_CreatingReceipt_All"),BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
			// The action's result is used as the key of the receipt document opened here.
			CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_53", result.ToString(), API.Core.ObjectTypes.ManufacturingOrderProductionReceiptDocument);
			CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm(frm, udo.DocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrderDocument);
		}
	}
}
