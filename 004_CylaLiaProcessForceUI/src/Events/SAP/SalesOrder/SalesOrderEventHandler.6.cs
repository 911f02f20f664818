/*
 * When the form loses focus after a quantity change, reads the item code and revision of the
 * recorded row from matrix "38" and stores them for this form type with the "atpqty" flag set. On
 * close, the form's cached matrix rows are dropped and the sales order data is reset.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (_qtyChanging)
            {
                // Cleared first, so later deactivations do nothing until the flag is set again.
                _qtyChanging = false;
                SAPbouiCOM.Matrix userMatrix = itemEvent.CurrentForm.Items.Item("38").Specific as SAPbouiCOM.Matrix;
                var itemCode = (userMatrix.Columns.Item("1").Cells.Item(_rowNumber).Specific as SAPbouiCOM.EditText).Value;
                var revision = (userMatrix.Columns.Item("U_Revision").Cells.Item(_rowNumber).Specific as SAPbouiCOM.EditText).Value;
                // Reset after both cells are read, so no pending row remains.
                _rowNumber = -1;
                FormDataHolder.SetResource(FormType, "atpqty", true);
                FormDataHolder.SetResource(FormType, "itemCode", itemCode);
                FormDataHolder.SetResource(FormType, "revisionCode", revision);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (MatrixRows.ContainsKey(FormUID))
            {
                MatrixRows.Remove(FormUID);
            }

            // Resets the data even when no cached rows existed.
            SalesOrderForm.Data = SalesOrderForm.Empty;
        }


    }
}
