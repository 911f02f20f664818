/*
 * Choose-from-list access: set or append field names, then read the selection back as an SAP UI
 * DataTable, as a list of ChooseFromListValue, or as a row number.
 */
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    public interface IChooseFromList
    {
        void SetFieldNames(List<string> fieldNames);

        void AddFieldName(string fieldName);

        DataTable GetDataTable();

        List<ChooseFromListValue> GetChooseFromListValues();

        int GetRowNumber();
    }
}
