/*
 * Handles item events for a print-parameters form. Before a picker click or grid sort it passes
 * the form, an item ID, the "@PF_MES_PARAM" table and the "U_Def_Val" column to DbAligner. After
 * the "btnPrint" button is pressed it reads the rows of the "dtPrintParams" data table by position
 * and sends them to Printing.PrintLabel.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Printing;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Menu.MenuModals.OperationMenu;
using CylaLia.ProcessForce.UI.Events.Custom;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The picker and the grid name different items but use the same table and column, so
            // the two handlers differ only in item ID.
            DbAligner.PreventInvalidRecordsInLookupTable(itemEvent.CurrentForm, "CBPickerPPMES", "@PF_MES_PARAM", "U_Def_Val");
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            DbAligner.PreventInvalidRecordsInLookupTable(itemEvent.CurrentForm, "DTableGPPMES", "@PF_MES_PARAM", "U_Def_Val");
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedAfter(FormUID, ref itemEvent);
            // Base handling runs for every item, but only the print button goes on to print.
            if (itemEvent.ItemUID != "btnPrint")
                return;
            var prtParams = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");
            // Rows 0 to 2 are read by fixed position below, so the table must hold at least
            // three rows.
            if (prtParams.Rows.Count < 3)
            {
                StatusBarTools.DisplayErrorMessage("Incorrect Parameters");
                return;
            }
            string reportPath = prtParams.GetValue("colParamValue", 0);
            string printerName = prtParams.GetValue("colParamValue", 1);
            string ParamPrintCount = prtParams.GetValue("colParamValue", 2);
            List<string> ParamValues = new List<string>();
            // Rows from index 3 onward become label parameters in row order; five rows give two
            // values, three rows give an empty array.
            for (int i = 3; i < prtParams.Rows.Count; i++)
                ParamValues.Add(prtParams.GetValue("colParamValue", i).ToString());

            // The copy count cell must hold a whole number before printing starts.
            int printCount;
            if (!Int32.TryParse(ParamPrintCount, out printCount))
            {
                StatusBarTools.DisplayErrorMessage("Incorrect Parameters");
                return;
            }
            // A count such as "0" or "-1" still parses, so it reaches PrintLabel as is.
            Printing.PrintLabel(string.Empty, reportPath, printerName, printCount, ParamValues.ToArray());
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Adds nothing beyond the base handler.
            base.OnKeyDownAfter(FormUID, ref itemEvent);
        }
    }
}
