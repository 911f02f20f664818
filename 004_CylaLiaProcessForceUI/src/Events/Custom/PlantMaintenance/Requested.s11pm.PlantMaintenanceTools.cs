using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    partial class PlantMaintenanceTools
    {
        // The same look-up helpers as in PlantMaintenanceTools.6.cs, which stays out of the build
        // (its meter reading opener needs the meter reading pieces of .7); the task and maintenance
        // order screens' handlers call them. These copies go once that piece builds.
        internal static List<string> GetData(string sql, bool codeField = true)
        {
            var list = new List<string>(1);
            using (var rs = new QueryManager { CommandText = sql }.Execute(""))
            {
                var recordCount = rs.RecordCount;
                for (int i = 0; i < recordCount; i++)
                {
                    list.Add(rs.Fields.Item(codeField ? "Code" : "DocEntry").Value.ToString());
                    rs.MoveNext();
                }
            }
            return list;
        }

        internal static List<string> GetData(string sql, string value, bool codeField = true)
        {
            return GetData(String.Format(sql, value?.Replace("'", "''")), codeField);
        }

        internal static List<string> GetData(string sql, string value1, string value2, bool codeField = true)
        {
            return GetData(String.Format(sql, value1?.Replace("'", "''"), value2?.Replace("'", "''")), codeField);
        }

        internal static Conditions GetConditions(List<string> codes, string alias = "Code")
        {
            var conditions = (Conditions)CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
            int count = codes.Count;
            for (int i = 0; i < count; i++)
            {
                var c = conditions.Add();
                c.BracketOpenNum = i == 0 ? 2 : 1;
                c.Alias = alias;
                c.Operation = BoConditionOperation.co_EQUAL;
                c.CondVal = codes[i];
                c.BracketCloseNum = i == count - 1 ? 2 : 1;
                if (i != count - 1)
                    c.Relationship = BoConditionRelationship.cr_OR;
            }
            return conditions;
        }
    }
}
