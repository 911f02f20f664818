/*
 * Defines the columns and registration settings of a document-lines user table that lists the
 * items entering or leaving each routing operation of a manufacturing order. CreateUDOTable takes
 * the field list from CreateFieldsForTable, wraps it as a bott_DocumentLines UDOTable, registers
 * it under the inherited TableName and ObjectCode, and enables archiving. The first five columns
 * repeat the key layout of the sibling routing-operation tables. IOOprCode gives each input/output
 * row a numeric identifier that the parameters table also carries. Direction, item type and
 * quantity columns then describe the item on that row.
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
    public partial class ManufacturingOrderRoutingOperationInputOutputTable : UDOManager
    {
        /// <summary>
        /// Hands the connection to the base class and adds no setup of its own.
        /// </summary>
        public ManufacturingOrderRoutingOperationInputOutputTable(IUIDIConnection con) : base(con)
        {
        }

        /// <summary>
        /// Empty, so no child tables are attached to this table.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a new list on each call, with fields in the order they are added.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var udoTableFields = new List<IUDOField>();
            IUDOField t_field;

            // MorCode is 50 characters wide, the same width as ItemCode further down.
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

            // RtgOprCode is numeric with an edit size of 10, so only whole numbers fit, unlike the
            // alphanumeric codes beside it.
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

            // IOOprCode has the same name, type and size as the IOOprCode column of the parameters
            // table.
            t_field = new UDOTableField();
            t_field.SetName("IOOprCode");
            t_field.SetDescription("IO Code");
            t_field.SetType(BoFieldTypes.db_Numeric);
            t_field.SetEditSize(10);
            udoTableFields.Add(t_field);

            // ItemCode and ItemRevision identify the item on this input/output row, at 50 and 20
            // characters.
            t_field = new UDOTableField();
            t_field.SetName("ItemCode");
            t_field.SetDescription("Item Code");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(50);
            udoTableFields.Add(t_field);

            t_field = new UDOTableField();
            t_field.SetName("ItemRevision");
            t_field.SetDescription("Item Revision");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(20);
            udoTableFields.Add(t_field);

            // Direction is a single character with no valid-values list, so the field definition
            // limits only its length.
            t_field = new UDOTableField();
            t_field.SetName("Direction");
            t_field.SetDescription("Direction");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(1);
            udoTableFields.Add(t_field);

            // ItemType allows two characters and, like Direction, has no valid-values list
            // attached.
            t_field = new UDOTableField();
            t_field.SetName("ItemType");
            t_field.SetDescription("Item Type");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(2);
            udoTableFields.Add(t_field);

            // BaseLine is numeric, so it can hold only a whole-number line reference.
            t_field = new UDOTableField();
            t_field.SetName("BaseLine");
            t_field.SetDescription("Base Line");
            t_field.SetType(BoFieldTypes.db_Numeric);
            t_field.SetEditSize(10);
            udoTableFields.Add(t_field);

            // InTimeCalc is a one-character flag that defaults to "N" when no value is given.
            t_field = new UDOTableField();
            t_field.SetName("InTimeCalc");
            t_field.SetDescription("Used in Time Calculation");
            t_field.SetType(BoFieldTypes.db_Alpha);
            t_field.SetEditSize(1);
            t_field.DefaultValue = "N";
            udoTableFields.Add(t_field);

            // Quantity uses the quantity subtype with an edit size of 10, narrower than the 20
            // used for condition values in the property tables.
            t_field = new UDOTableField();
            t_field.SetName("Quantity");
            t_field.SetDescription("Quantity");
            t_field.SetType(BoFieldTypes.db_Float);
            t_field.SetSubType(BoFldSubTypes.st_Quantity);
            t_field.SetEditSize(10);
            udoTableFields.Add(t_field);

            // Ratio defaults to "1", passed as a string even though the column is a float.
            t_field = new UDOTableField();
            t_field.SetName("Ratio");
            t_field.SetDescription("Ratio");
            t_field.SetType(BoFieldTypes.db_Float);
            t_field.SetSubType(BoFldSubTypes.st_Quantity);
            t_field.DefaultValue = "1";
            t_field.SetEditSize(10);
            udoTableFields.Add(t_field);

            return udoTableFields;
        }

        /// <summary>
        /// Builds the field list first, because the UDOTable constructor takes it as an argument.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var udoTableFields = CreateFieldsForTable();

            // The document-lines type places these rows as lines under a document object rather
            // than in a standalone table.
            IUDOTable udoTable = new UDOTable(udoTableFields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;

            // Archiving is on, with an archive table name that differs from those of the three
            // other tables here.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.ArchiveTableName = "DORBEFEN_AMOR14";

            return udoTable;
        }
    }
}
