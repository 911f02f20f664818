/*
 * Clears every valid value from the MainOrderPriority user field on six tables. For each table,
 * one reused QueryManager looks up the field's FieldID in CUFD by TableID and AliasID. The field
 * metadata is then loaded, stripped of its valid values and saved.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4418, false)]
    class PMRemovePriorityValidValues : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Dictionary<string, string> tables_fields = new Dictionary<string, string>() { 
            { "@DORBEFEN_OTCH" , "MainOrderPriority" },
            { "@DORBEFEN_TSK1" , "MainOrderPriority" },
            { "@DORBEFEN_MOT2" , "MainOrderPriority" },
            { "@DORBEFEN_MOT8" , "MainOrderPriority" },
            { "@DORBEFEN_MTR2" , "MainOrderPriority" },
            { "@DORBEFEN_MTR10", "MainOrderPriority" },

            };
            var qm = new QueryManager();
            qm.SimpleTableName = "CUFD";
            qm.SetSimpleResultFields(new string[] {"FieldID"});
            qm.SetSimpleWhereFields(new string[] { "TableID", "AliasID" });

            foreach (var data in tables_fields)
                using (CTRecordset r = qm.ExecuteSimpleParameters(Token, new object[] { data.Key, data.Value }))
                {
                    // Only exactly one CUFD row identifies the field. Zero or several rows leave
                    // that table unchanged.
                    if (r.RecordCount != 1) 
                        continue;
                    // DI is reconnected once per table that passes the check, before its metadata
                    // object is fetched.
                    ConnectionHolder.UIDIConnection.ReconnectDI();
                    UserFieldsMD udfMD = ConnectionHolder.GetCompany(Token).GetBusinessObject(BoObjectTypes.oUserFields) as UserFieldsMD;
                    if (udfMD.GetByKey(data.Key, r.Fields.Item("FieldID").Value))
                    {
                        int counter = udfMD.ValidValues.Count;
                        // Lines are deleted from the last index down, so each index set next still
                        // points to an existing line after the deletions before it.
                        for (int i = counter - 1; i >= 0; --i)
                        {
                            udfMD.ValidValues.SetCurrentLine(i);
                            udfMD.ValidValues.Delete();
                        }
                        udfMD.Update();
                    }
                    // Released for each table that passed the check, whether or not GetByKey found
                    // the field.
                    Core.DI.Tools.Memory.ReleaseComObject(udfMD);
                }
            return new Result();
        }
    }
}
