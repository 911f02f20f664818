/*
 * Defines the columns and registration settings of a document-lines user table whose rows pair a
 * property condition with one input/output entry of a routing operation on a manufacturing order.
 * CreateUDOTable asks CreateFieldsForTable for the column list, wraps it in a UDOTable of type
 * bott_DocumentLines, binds it to the inherited TableName, TableDescription and ObjectCode, and
 * turns on archiving. The five leading key columns use the same names and types as in the other
 * routing-operation tables below. IOOprCode has the same name and type as in the input/output
 * table.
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
    public partial class ManufacturingOrderRoutingOperationInputOutputParametersTable : UDOManager
    {
        /// <summary>
        /// Passes the connection to the base class and does nothing else.
        /// </summary>
        public ManufacturingOrderRoutingOperationInputOutputParametersTable(IUIDIConnection con) : base(con)
        {
        }

        /// <summary>
        /// Left empty, so this table declares no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds a new list on every call. The order of the Add calls is the order of the fields
        /// in the list handed to UDOTable.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var udoTableFields = new List<IUDOField>();
            IUDOField t_field;

            // MorCode allows 50 characters, wider than the 20 used for the revision, routing and
            // operation codes.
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

            // RtgOprCode is numeric, not alphanumeric like the codes around it, so any value
            // matched against it must be a whole number of up to 10 digits.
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

            // IOOprCode is the only column this table adds to the property-table layout, and it
            // narrows a row from a whole operation down to one input/output entry.
            t_field = new UDOTableField();
            t_field.SetName("IOOprCode");
            t_field.SetDescription("IO Code");
            t_field.SetType(BoFieldTypes.db_Numeric);
            t_field.SetEditSize(10);
            udoTableFields.Add(t_field);

            t_field = new UDOTableField();
            t_field.SetName("PrpCode");
            t_field.SetDescription("Property Code");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            // The condition type is limited to the list from ConditionTypes.ValidValues(). With an
            // edit size of 2, every key in that list has to fit in two characters.
            t_field = new UDOTableField();
            t_field.SetName("PrpConType");
            t_field.SetDescription("Condition Type");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(2);
            t_field.ValidValuesMD = ConditionTypes.ValidValues();
            udoTableFields.Add(t_field);

            // The condition value and the "To" value are separate float columns with the quantity
            // subtype, so a single row can carry two numbers.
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

            t_field = new UDOTableField();
            t_field.SetName("WordCode");
            t_field.SetDescription("Word Code");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            // Remarks is a memo field and is the only one here without a SetEditSize call.
            t_field = new UDOTableField();
            t_field.SetName("Remarks");
            t_field.SetDescription("Remarks");
            t_field.SetType(BoFieldTypes.db_Memo);
            udoTableFields.Add(t_field);

            return udoTableFields;
        }

        /// <summary>
        /// Calls CreateFieldsForTable each time, so every UDOTable built here gets its own field
        /// objects.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var udoTableFields = CreateFieldsForTable();

            // bott_DocumentLines makes this a lines-type user table, the DI API table type that
            // holds the rows under a document.
            IUDOTable udoTable = new UDOTable(udoTableFields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;

            // Archiving is enabled, and the archive table name differs from those of the other
            // three tables in this document.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.ArchiveTableName = "DORBEFEN_AMOR15";

            return udoTable;
        }
    }
}
