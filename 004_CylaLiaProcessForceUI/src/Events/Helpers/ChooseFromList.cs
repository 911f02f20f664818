/*
 * Turns the rows a user picked in a choose-from-list into a flat list of values, one per field per
 * picked row, each tagged with the matrix row it targets; the table, field list and event come
 * from the base class.
 */
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal class ChooseFromList : AbstractChooseFromList
    {
        public ChooseFromList(ItemEvent itemEvent) : base(itemEvent)
        {
        }

        public override List<ChooseFromListValue> GetChooseFromListValues()
        {
            List<ChooseFromListValue> Data = new List<ChooseFromListValue>();
            // The first picked row maps to the event row minus one and later rows follow on, so
            // with event row 3 and two picks the indexes are 2 and 3; an empty selection returns
            // an empty list.
            int selectedRow = itemEvent.Row;
            int RowsCount = this.dataTable.Rows.Count;
            int FieldCount = this.dataTableFields.Count;
            for (int i = 0; i < RowsCount; i++)
            {
                for (int j = 0; j < FieldCount; j++)
                {
                    string value = this.dataTable.GetValue(this.dataTableFields[j], i).ToString();
                    Data.Add(new ChooseFromListValue(this.dataTableFields[j], value, selectedRow + i - 1));
                }
            }
            return Data;
        }
    }
}
