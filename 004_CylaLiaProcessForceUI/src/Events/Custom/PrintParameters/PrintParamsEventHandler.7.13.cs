/*
 * Handles item events on a print-parameters form. After the btnPrint item is pressed, it reads
 * column colParamValue of the dtPrintParams data table. Rows 0 to 2 give the printer, form code
 * and copy count, and the remaining rows become extra parameters passed to Printing.PrintLabel.
 * The picker, grid sort and key down overrides only defer to the base handler.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Printing;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortBefore(FormUID, ref itemEvent);
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only btnPrint presses are acted on, and only after the press; any other item does
            // nothing.
            if (itemEvent.ItemUID == "btnPrint")
            {
                var dt = "dtPrintParams";
                var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item(dt);
                // A table with fewer than three rows cannot supply the fixed-row reads below.
                if (dataTable.Rows.Count < 3)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("Incorrect Parameters");
                    return;
                }

                var printer = (string)dataTable.GetValue("colParamValue", 0);
                var formCode = (string)dataTable.GetValue("colParamValue", 1);
                var template = (string)dataTable.GetValue("colParamValue", 2);

                var parameters = new List<string>();

                // Rows from index 3 onward become positional parameters in table order, so five
                // rows give two parameters and exactly three rows give an empty array.
                for (int i = 3; i < dataTable.Rows.Count; i++)
                {
                    parameters.Add(dataTable.GetValue("colParamValue", i).ToString());
                }

                // The template row must hold a whole number, else the print stops with an error.
                int copies;
                if (!int.TryParse(template, out copies))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("Incorrect Parameters");
                    return;
                }
                // The copy count comes from row 2, so a value of "2" there passes copies as 2.
                Printing.PrintLabel(string.Empty, printer, formCode, copies, parameters.ToArray());
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnKeyDownAfter(FormUID, ref itemEvent);
        }
    }
}
