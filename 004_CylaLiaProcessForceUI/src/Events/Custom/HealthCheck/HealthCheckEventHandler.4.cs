/*
 * Opens the documentation link for a row of the health-check results matrix when the user clicks
 * that row's link cell. HandleEvent limits the handler to forms whose FormTypeEx is "HealthCheck".
 * OnClickBefore reads the clicked row's cell text and passes it to Process.Start, then releases
 * the COM objects it fetched.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using SAP = SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using System.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.HealthCheck
{
    [EnableEvent(ObjectType)]
    internal class HealthCheckEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Shared by the EnableEvent attribute and HandleEvent, so both filter on the same form
        /// type.
        /// </summary>
        private const string ObjectType = "HealthCheck";
        private const string ITM_MATRIX = "TstRslMtx";
        private const string COL_DOCUMENTATION_LINK = "DocLink";

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals(ObjectType);
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only clicks on the link column of the results matrix are handled. Rows numbered zero
            // or below are ignored, so only data rows can open a link.
            if (itemEvent.ItemUID == ITM_MATRIX && itemEvent.ColUID == COL_DOCUMENTATION_LINK && itemEvent.Row > 0)
            {
                Items oItems = itemEvent.CurrentForm.Items;
                Item oItem = oItems.Item(ITM_MATRIX);
                Matrix oMatrix = oItem.Specific as Matrix;

                try
                {
                    Column linkCol = oMatrix.Columns.Item(COL_DOCUMENTATION_LINK);
                    EditText specific = linkCol.Cells.Item(itemEvent.Row).Specific as EditText;
                    string url = specific.Value;

                    // An empty cell does nothing, so rows without a link can be clicked safely.
                    if (!string.IsNullOrEmpty(url))
                    {
                        Process.Start(url);
                    }
                }
                finally
                {
                    // Runs whether or not reading the cell or starting the process throws, so the
                    // matrix, item and items collection are released on both paths.
                    Memory.ReleaseComObject(oMatrix, oItem, oItems);
                }
            }
        }

    }
}
