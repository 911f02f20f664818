// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// What a data selector (a list the user picks rows from) hands back to the form that opened it.
using System.Collections.Generic;

namespace CylaLia.Core.UI.Tools.DataSelector
{
    public partial class DataSelectotEventArgs
    {
        public DataSelectotEventArgs(string colUID, string masterFormUID, int row, string type, string formUID, string selectorFormUID, bool isModalForMasterForm, string masterFormTypeEx, string itemUID)
            : this(colUID, masterFormUID, row, type, selectorFormUID, isModalForMasterForm, masterFormTypeEx)
        {
            FormUID = formUID;
            ItemUID = itemUID;
        }

        public DataSelectotEventArgs(string colUID, string masterFormUID, int row, string type, string selectorFormUID, bool isModalForMasterForm, string masterFormTypeEx)
        {
            ColUID = colUID;
            MasterFormUID = masterFormUID;
            Row = row;
            Type = type;
            FormUID = selectorFormUID;
            SelectorFormUID = selectorFormUID;
            IsModalForMasterForm = isModalForMasterForm;
            MasterFormTypeEx = masterFormTypeEx;
            Values = new SortedList<int, Dictionary<string, object>>();
        }

        public string ColUID { get; set; }

        public string ColumnUID => ColUID;

        public string MasterFormUID { get; set; }

        public string MasterFormTypeEx { get; set; }

        public string FormUID { get; set; }

        public string SelectorFormUID { get; set; }

        public string ItemUID { get; set; }

        public int Row { get; set; }

        public string Type { get; set; }

        public bool IsModalForMasterForm { get; set; }

        /// <summary>The chosen rows: row number, then column name and value.</summary>
        public SortedList<int, Dictionary<string, object>> Values { get; set; }

        private int? rowsCountSet;

        /// <summary>The number of rows the selector listed when it opened (as set), else the number chosen.</summary>
        public int rowsCount
        {
            get { return rowsCountSet ?? (Values == null ? 0 : Values.Count); }
            set { rowsCountSet = value; }
        }
    }
}
