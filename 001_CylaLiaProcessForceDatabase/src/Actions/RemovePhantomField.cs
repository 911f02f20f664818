/*
 * Deletes up to three user-defined fields from user tables in the SAP Business One database during
 * setup. Each block looks up the field's FieldID in the CUFD metadata table by table name and
 * alias. Only when exactly one row matches does it reconnect the DI API, load the UserFieldsMD
 * object by table and FieldID, remove it and release the COM object. The three blocks run
 * independently in a fixed order, and Run returns a new Result whatever was found.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.796, false)]
    public class RemovePhantomField : SetupCustomAction
    {

        public override Result Run(ProgressBarManager progressBar = null)
        {
            // @DORBEFEN_BOM1 Phantom
            QueryManager manager = new QueryManager();
            // The where fields line up with the parameter array, so TableID gets "@DORBEFEN_BOM1"
            // and AliasID gets "Phantom".
            manager.SimpleTableName = "CUFD";
            manager.SetSimpleResultFields(new[] { "FieldID" });
            manager.SetSimpleWhereFields(new[] { "TableID", "AliasID" });
            using (CTRecordset record = manager.ExecuteSimpleParameters(Token, new object[] { "@DORBEFEN_BOM1", "Phantom" }))
            {
                // Zero rows means the field does not exist, so nothing is removed and the next
                // block runs.
                if (record.RecordCount == 1)
                {
                    // The DI reconnect happens only when a field is actually going to be removed.
                    ConnectionHolder.UIDIConnection.ReconnectDI();
                    UserFieldsMD md = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oUserFields);
                    if (md.GetByKey("@DORBEFEN_BOM1", record.Fields.Item("FieldID").Value))
                    {
                        md.Remove();
                    }
                    // The metadata object is released whether or not GetByKey found the field.
                    Core.DI.Tools.Memory.ReleaseComObject(md);
                }
            }
            // The same query settings are set again before each lookup, and only the parameter
            // values differ.
            manager.SimpleTableName = "CUFD";
            manager.SetSimpleResultFields(new[] { "FieldID" });
            manager.SetSimpleWhereFields(new[] { "TableID", "AliasID" });
            // @DORBEFEN_PRE2 BatchNo
            using (CTRecordset record = manager.ExecuteSimpleParameters(Token, new object[] { "@DORBEFEN_PRE2", "BatchNo" }))
            {
                if (record.RecordCount == 1)
                {
                    ConnectionHolder.UIDIConnection.ReconnectDI();
                    UserFieldsMD md = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oUserFields);
                    if (md.GetByKey("@DORBEFEN_PRE2", record.Fields.Item("FieldID").Value))
                    {
                        md.Remove();
                    }
                    Core.DI.Tools.Memory.ReleaseComObject(md);
                }
            }
            manager.SimpleTableName = "CUFD";
            manager.SetSimpleResultFields(new[] { "FieldID" });
            manager.SetSimpleWhereFields(new[] { "TableID", "AliasID" });
            // @DORBEFEN_PRE2 SerialNo
            using (CTRecordset record = manager.ExecuteSimpleParameters(Token, new object[] { "@DORBEFEN_PRE2", "SerialNo" }))
            {
                if (record.RecordCount == 1)
                {
                    ConnectionHolder.UIDIConnection.ReconnectDI();
                    UserFieldsMD md = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oUserFields);
                    if (md.GetByKey("@DORBEFEN_PRE2", record.Fields.Item("FieldID").Value))
                    {
                        md.Remove();
                    }
                    Core.DI.Tools.Memory.ReleaseComObject(md);
                }
            }
            return new Result();
        }
    }
}
