/*
 * Handles two form events for form type "139": deactivation and closing. On deactivation, if a
 * quantity change is pending, it reads the item code and revision from one row of matrix "38" and
 * stores them, with an "atpqty" flag, in FormDataHolder under this handler's FormType. On close,
 * it drops the closed form's MatrixRows entry and resets the shared SalesOrderForm.Data.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Global;
using CylaLia.ProcessForce.UI.Forms.Objects.ProductionOrders;
using CylaLia.ProcessForce.UI.Events.Objects.ProductionOrders;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Forms;
using System.Diagnostics.CodeAnalysis;
using CylaLia.ProcessForce.Models.SettingModels;
using CylaLia.ProcessForce.UI.Attributes;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Tools.CompareAndBind;
using CylaLia.Core.Exceptions;
using CylaLia.Core2.UI.BulkLoadBuilder;
using CylaLia.ProcessForce.UI.Forms.Reports.Resources;
using CylaLia.Core.UI.Evaluation;
using CylaLia.ProcessForce.Tools.Evaluation;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.External;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder.ServiceCall;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder;
using CylaLia.Core.UI;
using SAPDef = SAPbobsCOM;
using CylaLia.ProcessForce.API.Tools.PackageActions;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only while a quantity change is pending, and clears the flag first, so later
            // deactivations do nothing until the flag is set again.
            if (this._qtyChanging)
            {
                this._qtyChanging = false;
                Matrix specific = itemEvent.CurrentForm.Items.Item("38").Specific as Matrix;
                string itemCode = (specific.Columns.Item("1").Cells.Item(this._rowNumber).Specific as SAPbouiCOM.EditText).Value;
                string revisionCode = (specific.Columns.Item("U_Revision").Cells.Item(this._rowNumber).Specific as SAPbouiCOM.EditText).Value;
                // The cells above are read before _rowNumber goes back to -1, since that field
                // picks the row to read.
                this._rowNumber = -1;

                // All three values are keyed by FormType rather than FormUID.
                FormDataHolder.SetResource(this.FormType, "atpqty", true);
                FormDataHolder.SetResource(this.FormType, "itemCode", itemCode);
                FormDataHolder.SetResource(this.FormType, "revisionCode", revisionCode);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // MatrixRows is keyed by form UID, so each closed form's entry is removed.
            if (MatrixRows.ContainsKey(FormUID))
            {
                MatrixRows.Remove(FormUID);
            }
            // SalesOrderForm.Data is reset on every close, whichever form UID closes.
            SalesOrderForm.Data = SalesOrderForm.Empty;
        }
    }
}
