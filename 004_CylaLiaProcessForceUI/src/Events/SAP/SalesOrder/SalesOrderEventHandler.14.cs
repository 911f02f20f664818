/*
 * For form type "139", on deactivation with a pending quantity change, reads that row's item code
 * and revision from matrix "38" and stores them in FormDataHolder under the form type with an
 * "atpqty" flag; on close it drops the form's MatrixRows entry and resets SalesOrderForm.Data.
 */
using CylaLia.Core.Messaging.Messages;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.SalesOrders;
using CylaLia.ProcessForce.Database.Sessions;
using CylaLia.ProcessForce.UI.Forms.SAP.ProductionOrder;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
	[EnableEvent("139")]
	partial class SalesOrderEventHandler : ApplicationItemEvent
	{
		public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (this._qtyChanging)
				{
					// Clearing the flag first makes the capture run once per pending change.
					this._qtyChanging = false;
					var matrix = itemEvent.CurrentForm.Items.Item("38").Specific as Matrix;
					var itemCode = (matrix.Columns.Item("1").Cells.Item(_rowNumber).Specific as EditText).Value;
					var revisionCode = (matrix.Columns.Item("U_Revision").Cells.Item(_rowNumber).Specific as EditText).Value;

					// The row is read before this reset; -1 marks no row pending.
					this._rowNumber = -1;
					FormDataHolder.SetResource(FormType, "atpqty", true);
					FormDataHolder.SetResource(FormType, "itemCode", itemCode);
					FormDataHolder.SetResource(FormType, "revisionCode", revisionCode);

				}
			}
			catch (Exception e)
			{

				// Bare throw keeps the original stack trace.
				throw;
			}
		}

		public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Removes only this form's entry, so other open forms keep theirs.
				if (MatrixRows.ContainsKey(FormUID))
				{
					MatrixRows.Remove(FormUID);
				}
				SalesOrderForm.Data = SalesOrderForm.Empty;
			}
			catch (Exception e)
			{

				throw;
			}
		}
	}
}
