/*
 * Defines the user table that links resources to operations, with one row per resource line of an
 * operation holding its times, rates, cycle settings, defaults and accounting dimensions.
 * CreateUDOTable takes the twenty-four fields from CreateFieldsForTable and the unique key from
 * CreateKeysCollection. It registers the table under TableName and ObjectCode and sets the same
 * option flags as the other operation tables. Rows are told apart by OprRscCode within an
 * operation rather than by RscCode, so the same resource can be listed more than once for one
 * operation. OperationResourcesPropertiesTable repeats the OprRscCode column in its own key.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Operations
{
    [TableInstall]
    public partial class OperationResourcesTable : UDOManager
    {
        /// <summary>
        /// Passes the connection to UDOManager; the definition is built only when CreateUDOTable is
        /// called.
        /// </summary>
        public OperationResourcesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // Built as master data lines, with the key from CreateKeysCollection passed in so the
            // unique index is declared along with the fields.
            var table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines
                , CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            // Find is off here as in the sibling tables, while log, archive, delete and close are
            // on.
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archive name pairs with DORBEFEN_AOPR1 and DORBEFEN_AOPR3 in the sibling operation tables;
            // each table needs its own.
            table.ArchiveTableName = "DORBEFEN_AOPR2";
            return table;
        }

        /// <summary>
        /// No child tables are registered.
        /// </summary>
        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("OprRscCode");
            field.SetDescription("Resource-Operation Code");
            // Numeric row number within an operation with edit size 10. It forms half of the
            // unique key and is repeated with the same type in the resource property table.
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            fields.Add(field);

            IUDOField field2 = new UDOTableField();
            field2.SetName("RscCode");
            field2.SetDescription("Resource Code");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(20);
            fields.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("OprCode");
            field3.SetDescription("Operation Code");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(20);
            fields.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("IsDefault");
            field4.SetDescription("Default");
            // Single-character flag. No valid-value list is attached, so the definition itself
            // does not restrict what is stored.
            field4.SetType(BoFieldTypes.db_Alpha);
            field4.SetEditSize(1);
            fields.Add(field4);

            IUDOField field5 = new UDOTableField();
            field5.SetName("QueueTime");
            field5.SetDescription("Queue Time");
            // The queue, setup, run and stock times are floats with the quantity subtype and no
            // edit size, so they follow the company's quantity precision.
            field5.SetType(BoFieldTypes.db_Float);
            field5.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field5);

            IUDOField field6 = new UDOTableField();
            field6.SetName("SetupTime");
            field6.SetDescription("Setup Time");
            field6.SetType(BoFieldTypes.db_Float);
            field6.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field6);

            IUDOField field7 = new UDOTableField();
            field7.SetName("RunTime");
            field7.SetDescription("Run Time");
            field7.SetType(BoFieldTypes.db_Float);
            field7.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field7);

            IUDOField field8 = new UDOTableField();
            field8.SetName("StockTime");
            field8.SetDescription("Stock Time");
            field8.SetType(BoFieldTypes.db_Float);
            field8.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field8);

            IUDOField field9 = new UDOTableField();
            field9.SetName("QueueRate");
            field9.SetDescription("Queue Rate");
            // The rate fields are three-character codes without a valid-value list, one for each
            // time field named above.
            field9.SetType(BoFieldTypes.db_Alpha);
            field9.SetEditSize(3);
            fields.Add(field9);

            IUDOField field10 = new UDOTableField();
            field10.SetName("SetupRate");
            field10.SetDescription("Setup Rate");
            field10.SetType(BoFieldTypes.db_Alpha);
            field10.SetEditSize(3);
            fields.Add(field10);

            IUDOField field11 = new UDOTableField();
            field11.SetName("RunRate");
            field11.SetDescription("Run Rate");
            field11.SetType(BoFieldTypes.db_Alpha);
            field11.SetEditSize(3);
            fields.Add(field11);

            IUDOField field12 = new UDOTableField();
            field12.SetName("StockRate");
            field12.SetDescription("Stock Rate");
            field12.SetType(BoFieldTypes.db_Alpha);
            field12.SetEditSize(3);
            fields.Add(field12);

            IUDOField field13 = new UDOTableField();
            field13.SetName("Remarks");
            // Memo type, so no edit size is set.
            field13.SetDescription("Remarks");
            field13.SetType(BoFieldTypes.db_Memo);
            fields.Add(field13);

            IUDOField field14 = new UDOTableField();
            field14.SetName("HasCycles");
            field14.SetDescription("Has Cycles");
            // Another single-character flag with no valid-value list, like IsDefault.
            field14.SetType(BoFieldTypes.db_Alpha);
            field14.SetEditSize(1);
            fields.Add(field14);

            IUDOField field15 = new UDOTableField();
            field15.SetName("CycleCap");
            field15.SetDescription("Resource capacity per Cycle");
            field15.SetType(BoFieldTypes.db_Float);
            field15.SetSubType(BoFldSubTypes.st_Quantity);
            // New rows default to a capacity of 1 per cycle; the default is given as the string
            // "1" even though the field is a float.
            field15.DefaultValue = "1";
            fields.Add(field15);

            IUDOField field16 = new UDOTableField();
            field16.SetName("RscType");
            field16.SetDescription("ResourceType");
            field16.SetType(BoFieldTypes.db_Alpha);
            field16.SetEditSize(1);
            // RscType and IssueType both hold one character and default to "M".
            field16.DefaultValue = "M";
            fields.Add(field16);

            IUDOField field17 = new UDOTableField();
            field17.SetName("IssueType");
            field17.SetDescription("Issue Type");
            field17.SetType(BoFieldTypes.db_Alpha);
            field17.SetEditSize(1);
            field17.DefaultValue = "M";
            fields.Add(field17);

            IUDOField field18 = new UDOTableField();
            field18.SetName("MachineCode");
            field18.SetDescription("Machine Code");
            field18.SetType(BoFieldTypes.db_Alpha);
            field18.SetEditSize(20);
            fields.Add(field18);

            // Project and the five cost-center columns, OcrCode through OcrCode5, are 20-character
            // codes with no valid-value list.
            UDOTableField field19 = new UDOTableField();
            field19.SetName("Project");
            field19.SetDescription("Project");
            field19.SetType(BoFieldTypes.db_Alpha);
            field19.SetEditSize(20);
            fields.Add(field19);

            UDOTableField field20 = new UDOTableField();
            field20.SetName("OcrCode");
            field20.SetDescription("Cost Center");
            field20.SetType(BoFieldTypes.db_Alpha);
            field20.SetEditSize(20);
            fields.Add(field20);

            UDOTableField field21 = new UDOTableField();
            field21.SetName("OcrCode2");
            field21.SetDescription("Cost Center 2");
            field21.SetType(BoFieldTypes.db_Alpha);
            field21.SetEditSize(20);
            fields.Add(field21);

            UDOTableField field22 = new UDOTableField();
            field22.SetName("OcrCode3");
            field22.SetDescription("Cost Center 3");
            field22.SetType(BoFieldTypes.db_Alpha);
            field22.SetEditSize(20);
            fields.Add(field22);

            UDOTableField field23 = new UDOTableField();
            field23.SetName("OcrCode4");
            field23.SetDescription("Cost Center 4");
            field23.SetType(BoFieldTypes.db_Alpha);
            field23.SetEditSize(20);
            fields.Add(field23);

            UDOTableField field24 = new UDOTableField();
            field24.SetName("OcrCode5");
            field24.SetDescription("Cost Center 5");
            field24.SetType(BoFieldTypes.db_Alpha);
            field24.SetEditSize(20);
            fields.Add(field24);

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();

            // Unique over OprRscCode and OprCode only. Operation O may hold rows 1 and 2 for the
            // same resource, but a second row numbered 1 under O is refused. RscCode plays no part
            // in uniqueness.
            var key = new UDOTableKey("Index", TableName, new string[] { "OprRscCode", "OprCode" });
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);

            return keys;
        }
    }
}
