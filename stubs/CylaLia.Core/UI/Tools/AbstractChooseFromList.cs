// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The rows a user chose in a choose-from-list, as the add-on's own lists read them: the chosen
// rows' data table and its field names; each list says which value goes to which row.
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public abstract partial class AbstractChooseFromList
    {
        protected ItemEvent itemEvent;
        protected DataTable dataTable;
        protected List<string> dataTableFields = new List<string>();

        protected AbstractChooseFromList(ItemEvent itemEvent)
        {
            this.itemEvent = itemEvent;
            dataTable = ((IChooseFromListEvent)itemEvent).SelectedObjects;
            if (dataTable != null)
            {
                foreach (DataColumn column in dataTable.Columns)
                {
                    dataTableFields.Add(column.Name);
                }
            }
        }

        public abstract List<ChooseFromListValue> GetChooseFromListValues();
    }
}
