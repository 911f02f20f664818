using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Printing;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Handles the print-parameters dialog: only the press of the "btnPrint" item triggers a label
    /// print; the other overridden events are left empty.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID != "btnPrint")
                return;

            DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");

            if (dt.Rows.Count < 3)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("Incorrect Parameters");
                return;
            }
            // Rows 0, 1 and 2 are read by position as printer, template and copy count, so the
            // table must keep that order; a table with fewer than three rows is rejected above.
            string printerName = dt.GetValue("colParamValue", 0);
            string printTemplate = dt.GetValue("colParamValue", 1);
            string quantity = dt.GetValue("colParamValue", 2);
            List<string> parameters = new List<string>();
            // Every row from index 3 onward is passed, in order, as an extra print parameter.
            for (int i = 3; i < dt.Rows.Count; i++)
            {
                parameters.Add(dt.GetValue("colParamValue", i).ToString());
            }
            // A copy count that is not an integer stops the print with an error message.
            int copies;
            if (!int.TryParse(quantity, out copies))
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("Incorrect Parameters");
                return;
            }
            Printing.PrintLabel(string.Empty, printerName, printTemplate, copies, parameters.ToArray());
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
