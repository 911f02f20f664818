using System;
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORSelectorSelectionCriteria
{
    public partial class MORSelectorSelectionCriteriaEventHandler
    {
        /// <summary>The direction the warehouse grid was last sorted in (flipped on each title double-click).</summary>
        private BoGridSortType gridSortType;

        /// <summary>The message of the first range found out of order, shown when the press is refused.</summary>
        private string validationErrorMessage;

        /// <summary>The ranges checked on OK: from data source, to data source, message when the from end is above the to end.</summary>
        private List<Tuple<string, string, string>> validatePairs;
    }
}
