/*
 * Defines the columns and registration settings of a document-lines user table that attaches
 * property conditions to a resource within a routing operation of a manufacturing order.
 * CreateUDOTable builds the column list with CreateFieldsForTable, wraps it as a
 * bott_DocumentLines UDOTable, registers it under the inherited TableName and ObjectCode, and
 * enables archiving. The layout matches the operation properties table plus one numeric
 * RtOpRscCode column. That column narrows each condition from the whole operation to one resource
 * line.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall()]
    public partial class ManufacturingOrderRoutingOperationResourcePropertiesTable : UDOManager
    {
        /// <summary>
        /// Forwards the connection to the base class with no further setup.
        /// </summary>
        public ManufacturingOrderRoutingOperationResourcePropertiesTable(IUIDIConnection con) : base(con)
        {
        }

        /// <summary>
        /// Empty, so this table has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a new list on each call, with fields in the order of the Add calls.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var udoTableFields = new List<IUDOField>();
            IUDOField t_Field;

            // MorCode allows 50 characters, while the revision, routing and operation codes allow
            // 20.
            t_Field = new UDOTableField();
            t_Field.SetName("MorCode");
            t_Field.SetDescription("MOR Code");
            t_Field.SetType(BoFieldTypes.db_Alpha);
            t_Field.SetEditSize(50);
            udoTableFields.Add(t_Field);

            t_Field = new UDOTableField();
            t_Field.SetName("RevCode");
            t_Field.SetDescription("Revision Code");
            t_Field.SetType(BoFieldTypes.db_Alpha);
            t_Field.SetEditSize(20);
            udoTableFields.Add(t_Field);

            t_Field = new UDOTableField();
            t_Field.SetName("RtgCode");
            t_Field.SetDescription("Routing Code");
            t_Field.SetType(BoFieldTypes.db_Alpha);
            t_Field.SetEditSize(20);
            udoTableFields.Add(t_Field);

            // RtgOprCode is numeric with an edit size of 10, the same definition as in the other
            // routing-operation tables.
            t_Field = new UDOTableField();
            t_Field.SetName("RtgOprCode");
            t_Field.SetDescription("Rtg-Operation Code");
            t_Field.SetType(BoFieldTypes.db_Numeric);
            t_Field.SetEditSize(10);
            udoTableFields.Add(t_Field);

            t_Field = new UDOTableField();
            t_Field.SetName("OprCode");
            t_Field.SetDescription("Operation Code");
            t_Field.SetType(BoFieldTypes.db_Alpha);
            t_Field.SetEditSize(20);
            udoTableFields.Add(t_Field);

            // RtOpRscCode is numeric, unlike the alphanumeric code columns, so it holds a whole
            // number of up to 10 digits that picks out one resource row.
            t_Field = new UDOTableField();
            t_Field.SetName("RtOpRscCode");
            t_Field.SetDescription("Resource Code");
            t_Field.SetType(BoFieldTypes.db_Numeric);
            t_Field.SetEditSize(10);
            udoTableFields.Add(t_Field);

            t_Field = new UDOTableField();
            t_Field.SetName("PrpCode");
            t_Field.SetDescription("Property Code");
            t_Field.SetType(BoFieldTypes.db_Alpha);
            t_Field.SetEditSize(20);
            udoTableFields.Add(t_Field);

            // Restricted to the values from ConditionTypes.ValidValues(), whose keys must fit in
            // the two-character edit size.
            t_Field = new UDOTableField();
            t_Field.SetName("PrpConType");
            t_Field.SetDescription("Condition Type");
            t_Field.SetType(BoFieldTypes.db_Alpha);
            t_Field.SetEditSize(2);
            t_Field.ValidValuesMD = ConditionTypes.ValidValues();
            udoTableFields.Add(t_Field);

            // The value and the "To" value are separate quantity-subtype floats of edit size 20,
            // so one condition can store two numbers.
            t_Field = new UDOTableField();
            t_Field.SetName("PrpConValue");
            t_Field.SetDescription("Condition Value");
            t_Field.SetType(BoFieldTypes.db_Float);
            t_Field.SetSubType(BoFldSubTypes.st_Quantity);
            t_Field.SetEditSize(20);
            udoTableFields.Add(t_Field);

            t_Field = new UDOTableField();
            t_Field.SetName("PrpConValueTo");
            t_Field.SetDescription("Condition Value To");
            t_Field.SetType(BoFieldTypes.db_Float);
            t_Field.SetSubType(BoFldSubTypes.st_Quantity);
            t_Field.SetEditSize(20);
            udoTableFields.Add(t_Field);

            t_Field = new UDOTableField();
            t_Field.SetName("UnitOfMeasure");
            t_Field.SetDescription("Unit of Measure");
            t_Field.SetType(BoFieldTypes.db_Alpha);
            t_Field.SetEditSize(20);
            udoTableFields.Add(t_Field);

            t_Field = new UDOTableField();
            t_Field.SetName("WordCode");
            t_Field.SetDescription("Word code");
            t_Field.SetType(BoFieldTypes.db_Alpha);
            t_Field.SetEditSize(20);
            udoTableFields.Add(t_Field);

            // Remarks is a memo column and gets no edit size.
            t_Field = new UDOTableField();
            t_Field.SetName("Remarks");
            t_Field.SetDescription("Remarks");
            t_Field.SetType(BoFieldTypes.db_Memo);
            udoTableFields.Add(t_Field);

            return udoTableFields;
        }

        /// <summary>
        /// The field list is built first, because the UDOTable constructor takes it as an argument.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var udoTableFields = CreateFieldsForTable();

            // bott_DocumentLines marks this as a lines table, the DI API type for rows that sit
            // under a document.
            IUDOTable udoTable = new UDOTable(udoTableFields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;

            // Archiving is on, and the archive table name differs from those of the other three
            // tables in this document.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.ArchiveTableName = "DORBEFEN_AMOR17";

            return udoTable;
        }
    }
}
