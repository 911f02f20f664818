/*
 * Opens the document link of a HealthCheck test result: HandleEvent limits this handler to forms
 * of extended type "HealthCheck", and before a click on the DocLink column of the TstRslMtx
 * matrix, a non-empty cell value is started as a process.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database.Constraints;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.HealthCheck
{
    [EnableEvent("HealthCheck")]
   
    class HealthCheckEventHandler: ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("HealthCheck");


        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Row > 0 keeps only data rows, since matrix rows are numbered from 1.
            if (itemEvent.ItemUID == "TstRslMtx" && itemEvent.ColUID == "DocLink" && itemEvent.Row > 0)
            {
                var items = itemEvent.CurrentForm.Items;
                var item = items.Item("TstRslMtx");
                var matrix = item.Specific as SAPbouiCOM.Matrix;
                try
                {
                    var link = (matrix.Columns.Item("DocLink").Cells.Item(itemEvent.Row).Specific as SAPbouiCOM.EditText).Value; 
                    if(!string.IsNullOrEmpty(link))
                    {
                        // Process.Start hands the text to the shell, so a path or URL opens in its
                        // associated program.
                        System.Diagnostics.Process.Start(link);
                    }
                }
                finally
                {
                    // The COM wrappers are released even when reading the cell throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix, item, items);
                }
            }

        }
    }
}
