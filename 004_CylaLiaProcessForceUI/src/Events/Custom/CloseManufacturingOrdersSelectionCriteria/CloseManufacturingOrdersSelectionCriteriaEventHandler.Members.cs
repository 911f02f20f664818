using System;
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSelectionCriteria
{
    public partial class CloseManufacturingOrdersSelectionCriteriaEventHandler
    {
        /// <summary>The direction the warehouse grid was last sorted in (flipped on each title double-click).</summary>
        private BoGridSortType gridSortType;

        /// <summary>The endings of a range's two data sources ("morNo_f" / "morNo_t").</summary>
        private string fromSuffix;
        private string toSuffix;

        /// <summary>Whether each range of the screen holds a valid pair (set by the constructor).</summary>
        private bool requireddateselectorValidstate;
        private bool plannedstartdateselectorValidstate;
        private bool plannedenddateselectorValidstate;
        private bool manufacturingOrderNumberValidState;
        private bool distributionRuleValidState;
        private bool projectValidState;
        private bool salesOrderNumberValidState;
        private bool customerCodeValidState;
        private bool itemNumberValidState;

        /// <summary>The message of the first range found out of order, shown when the press is refused.</summary>
        private string validationErrorMessage;

        /// <summary>The ranges checked on OK: from data source, to data source, message when the from end is above the to end.</summary>
        private List<Tuple<string, string, string>> validatePairs;
    }
}
