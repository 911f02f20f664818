using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Printing;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
           

        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnPrint")
            {
                var dt = (itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams"));
                if (dt.Rows.Count < 3)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("Incorrect Parameters");
                    return;
                }
                // Rows 0 to 2 are read by position as printer, layout and copy count, so the
                // parameter table must keep that order; a table with fewer than three rows is
                // rejected above.
                string printer = dt.GetValue("colParamValue", 0);
                string layoutId = dt.GetValue("colParamValue", 1);
                string numberOfCopies = dt.GetValue("colParamValue", 2);
                int copies;
                if (!int.TryParse(numberOfCopies, out copies))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("Incorrect Parameters");
                    return;
                }
                var argList = new List<string>();
                // Every row from index 3 on is an extra print argument, passed in table order;
                // with exactly three rows the array is empty.
                for (int i = 3; i < dt.Rows.Count; i++)
                    argList.Add(dt.GetValue("colParamValue", i).ToString());
                // The copy count was checked above to be a whole number.
                Printing.PrintLabel("", printer, layoutId, copies, argList.ToArray());
            }
        }
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
