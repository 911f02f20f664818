// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The matrix columns whose changed value a handler checks (as ItemsToValidate for items) and the
// data selector's row under the name some handlers use; the handlers set and read them, the
// framework only holds them.
using System.Collections.Generic;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected List<string> ColumnsToValidate;

        /// <summary>The row of the data selector that the handler opened last (DataSelectorRowNo).</summary>
        public static int DataSelectorRowNumber
        {
            get { return DataSelectorRowNo; }
            set { DataSelectorRowNo = value; }
        }
    }
}
