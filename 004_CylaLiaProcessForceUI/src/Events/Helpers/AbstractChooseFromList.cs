/*
 * Base for choose-from-list event handlers: the constructor captures the item event, its row and
 * its selected-objects table, and subclasses supply the ChooseFromListValue results.
 */
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    public abstract class AbstractChooseFromList : IChooseFromList
    {
        protected List<string> dataTableFields;
        protected DataTable dataTable;
        protected int row;
        protected ItemEvent itemEvent;

        public AbstractChooseFromList(ItemEvent itemEvent)
        {
            this.itemEvent = itemEvent;
            this.row = itemEvent.Row;
            // The cast requires a choose-from-list event; any other item event fails here.
            this.dataTable = ((IChooseFromListEvent)itemEvent).SelectedObjects;
            this.dataTableFields = new List<string>();
        }

        public abstract List<CylaLia.Core.UI.Tools.ChooseFromListValue> GetChooseFromListValues();


        public void SetFieldNames(List<string> fieldNames)
        {
            // Replaces rather than merges, discarding earlier AddFieldName entries, and keeps the
            // caller's list itself, so later caller edits show through.
            this.dataTableFields = fieldNames;
        }

        public void AddFieldName(string fieldName)
        {
            // Appends to whichever list is current, including one passed to SetFieldNames.
            this.dataTableFields.Add(fieldName);
        }

        public DataTable GetDataTable()
        {
            return this.dataTable;
        }

        public int GetRowNumber()
        {
            return this.row;
        }

        public ItemEvent GetItemEvent()
        {
            return this.itemEvent;
        }
    }
}
