/*
 * Defines the columns and registration settings of a document-lines user table that records
 * property conditions for each routing operation of a manufacturing order. CreateUDOTable builds
 * the field list through CreateFieldsForTable, wraps it as a bott_DocumentLines UDOTable,
 * registers it under the inherited TableName and ObjectCode, and enables archiving. Its columns
 * are the same as those of the input/output parameters table except that IOOprCode is absent, so
 * each condition here applies to a whole operation.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall()]
    public partial class ManufacturingOrderRoutingOperationPropertiesTable : UDOManager
    {
        /// <summary>
        /// An empty override, so no child tables are linked.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Creates a fresh list per call, ordered by the Add calls below.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var udoTableFields = new List<IUDOField>();
            IUDOField t_field;

            // MorCode, RevCode, RtgCode, RtgOprCode and OprCode together are the key columns
            // shared with the other routing-operation tables.
            t_field = new UDOTableField();
            t_field.SetName("MorCode");
            t_field.SetDescription("MOR Code");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(50);
            udoTableFields.Add(t_field);

            t_field = new UDOTableField();
            t_field.SetName("RevCode");
            t_field.SetDescription("Revision Code");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            t_field = new UDOTableField();
            t_field.SetName("RtgCode");
            t_field.SetDescription("Routing Code");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            // Numeric, not alphanumeric: only whole numbers of up to 10 digits fit.
            t_field = new UDOTableField();
            t_field.SetName("RtgOprCode");
            t_field.SetDescription("Routing-Operation Code");
            t_field.SetType(BoFieldTypes.db_Numeric);
            t_field.SetEditSize(10);
            udoTableFields.Add(t_field);

            t_field = new UDOTableField();
            t_field.SetName("OprCode");
            t_field.SetDescription("Operation Code");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            t_field = new UDOTableField();
            t_field.SetName("PrpCode");
            t_field.SetDescription("Property Code");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            // Only values from ConditionTypes.ValidValues() are allowed, and each key must fit the
            // two-character edit size.
            t_field = new UDOTableField();
            t_field.SetName("PrpConType");
            t_field.SetDescription("Condition Type");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(2);
            t_field.ValidValuesMD = ConditionTypes.ValidValues();
            udoTableFields.Add(t_field);

            // The two condition values are separate quantity-subtype floats, so a row can store
            // two numbers for one condition.
            t_field = new UDOTableField();
            t_field.SetName("PrpConValue");
            t_field.SetDescription("Condition Value");
            t_field.SetType(BoFieldTypes.db_Float);
            t_field.SetSubType(BoFldSubTypes.st_Quantity);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            t_field = new UDOTableField();
            t_field.SetName("PrpConValueTo");
            t_field.SetDescription("Condition Value To");
            t_field.SetType(BoFieldTypes.db_Float);
            t_field.SetSubType(BoFldSubTypes.st_Quantity);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            t_field = new UDOTableField();
            t_field.SetName("UnitOfMeasure");
            t_field.SetDescription("Unit of Measure");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            // WordCode is a 20-character alphanumeric column with no valid-values list.
            t_field = new UDOTableField();
            t_field.SetName("WordCode");
            t_field.SetDescription("Word code");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            // A memo field, so no edit size is set, unlike every other column here.
            t_field = new UDOTableField();
            t_field.SetName("Remarks");
            t_field.SetDescription("Remarks");
            t_field.SetType(BoFieldTypes.db_Memo);
            udoTableFields.Add(t_field);

            return udoTableFields;
        }

        /// <summary>
        /// Only forwards the connection to the base class. Its place after the field builder does
        /// not change how the class is built.
        /// </summary>
        public ManufacturingOrderRoutingOperationPropertiesTable(IUIDIConnection con) : base(con)
        {
        }

        /// <summary>
        /// Fetches the field list first because the UDOTable constructor needs it.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var udoTableFields = CreateFieldsForTable();

            // The lines table type holds rows that sit under a document object.
            IUDOTable udoTable = new UDOTable(udoTableFields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;

            // Archiving is enabled, with an archive table name that differs from those of the
            // other three tables in this document.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.ArchiveTableName = "DORBEFEN_AMOR13";

            return udoTable;
        }
    }
}
