/*
 * Handles item events for HealthCheck forms: clicking a data row in the DocLink column of the
 * TstRslMtx matrix reads that cell's text and opens it through the operating system.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using Item = CylaLia.Core.UI.Events.Item;

#pragma warning disable CS0612

namespace CylaLia.ProcessForce.UI.Events.Custom.HealthCheck
{
    [EnableEvent("HealthCheck")]
    class HealthCheckEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Case-sensitive comparison; events from any other form type return false.
            return itemEvent.FormTypeEx.Equals("HealthCheck");
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Row must be positive, so clicks at row zero or below are ignored.
            if (itemEvent.ItemUID == "TstRslMtx" && itemEvent.ColUID == "DocLink" && itemEvent.Row > 0)
            {
                var Items = itemEvent.CurrentForm.Items;
                var TempItem = Items.Item("TstRslMtx");
                var Mtx = TempItem.Specific as Matrix;
                try
                {
                    var link = (Mtx.Columns.Item("DocLink").Cells.Item(itemEvent.Row).Specific as EditText).Value;

                    if (!string.IsNullOrEmpty(link))
                    {
                        // Process.Start hands the text to the shell, which opens a path or URL
                        // with its associated program.
                        System.Diagnostics.Process.Start($"{link}");
                    }
                }
                finally
                {
                    // Releases the matrix, item and items collection even when reading or opening
                    // the link throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Mtx, TempItem, Items);
                }
            }
        }
    }
}
