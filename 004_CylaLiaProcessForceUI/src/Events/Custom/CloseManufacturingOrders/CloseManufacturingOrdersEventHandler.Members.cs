using System;
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrders
{
    public partial class CloseManufacturingOrdersEventHandler
    {
        /// <summary>The rows to process: grid row to (close flag, finish flag), each 0 or 1.</summary>
        private Dictionary<int, Tuple<int, int>> itemsToProcess;

        /// <summary>The direction the grid was last sorted in (flipped on each title double-click).</summary>
        private BoGridSortType gridSortType;

        /// <summary>Whether the next click on the Close or Finish title ticks every editable row (false: unticks them).</summary>
        private bool selectAll;

        /// <summary>The grid column number of the Close and Finish columns.</summary>
        private Dictionary<string, int> columnUidcolumnNumberDictionary;

        /// <summary>The row last clicked without a modifier: the anchor of a shift-click range.</summary>
        private int _rowClicked;
    }
}
