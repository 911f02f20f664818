/*
 * Opens the document link in a clicked row of the test result matrix on "HealthCheck" forms by
 * handing the cell's text to the operating system, then releases the COM objects it fetched.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.HealthCheck
{
    [EnableEvent("HealthCheck")]
    class HealthCheckEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // True only when FormTypeEx matches "HealthCheck" exactly, compared case-sensitively.
            return itemEvent.FormTypeEx.Equals("HealthCheck");
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only clicks on the DocLink column with a positive row number are handled.
            if(itemEvent.ItemUID == "TstRslMtx" && itemEvent.ColUID == "DocLink" && itemEvent.Row > 0)
            {
                var formItem = itemEvent.CurrentForm.Items;
                var item = formItem.Item("TstRslMtx");
                SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                try
                {
                    string link = (matrix.Columns.Item("DocLink").Cells.Item(itemEvent.Row).Specific as SAPbouiCOM.EditText).Value;

                    // An empty cell launches nothing.
                    if (!string.IsNullOrEmpty(link))
                    {
                        System.Diagnostics.Process.Start(link);
                    }
                }
                finally
                {
                    // Releasing in the finally block frees these COM references even when reading
                    // the cell or starting the process throws.
                    Memory.ReleaseComObject(matrix, item, formItem);
                }
            }
        }
    }
}
