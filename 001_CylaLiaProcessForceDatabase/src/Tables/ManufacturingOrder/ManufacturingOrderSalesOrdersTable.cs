/*
 * Defines a document-lines user table listing sales order lines tied to a manufacturing order.
 * Each row holds the document entry and number, line number, item code and name, quantity,
 * warehouse, and an IsViaMRP flag. CreateUDOTable takes the eight fields from CreateFields, builds
 * a bott_DocumentLines UDOTable, and registers it under TableName and ObjectCode with archiving
 * enabled. SetChildTables is empty, so no child tables are added. The class carries the
 * TableInstall attribute.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall]
    public partial class ManufacturingOrderSalesOrdersTable : UDOManager
    {
        public ManufacturingOrderSalesOrdersTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// The fields are built before the UDOTable because its constructor takes them.
        /// Registration and archiving are then set the same way as in the routing-operations table.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFields();
            var table = new CylaLia.Core.DI.Setup.UDO.Model.UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = "DORBEFEN_AMOR6";

            return table;
        }

        /// <summary>
        /// Returns a new list of eight fields on each call. DocEntry and LineNo are 10-digit
        /// numerics, while DocNo is a 10-character alpha, so document numbers are kept as text.
        /// ItemCode, ItemName and WhsCode allow 50, 200 and 8 characters. Quantity is a float with
        /// the quantity subtype and no EditSize. IsViaMRP defaults to "N" on rows that leave it
        /// unset.
        /// </summary>
        private List<IUDOField> CreateFields()
        {
            var fields = new List<IUDOField>
            {
                new UDOTableField
                {
                    Name = "DocEntry",
                    Description = "Document Entry",
                    Type = BoFieldTypes.db_Numeric,
                    EditSize = 10,
                    ValuesHashtable = null
                },

                new UDOTableField
                {
                    Name="DocNo",
                    Description="Document No.",
                    Type= BoFieldTypes.db_Alpha,
                    EditSize = 10
                },

                new UDOTableField
                {
                    Name="LineNo",
                    Description="Document Line No.",
                    Type= BoFieldTypes.db_Numeric,
                    EditSize = 10
                },

                new UDOTableField
                {
                    Name = "ItemCode",
                    Description = "Item Code",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 50
                },

                new UDOTableField
                {
                    Name="ItemName",
                    Description="Item Name",
                    Type= BoFieldTypes.db_Alpha,
                    EditSize = 200
                },

                new UDOTableField
                {

                    Name="Quantity",
                    Description="Quantity",
                    Type= BoFieldTypes.db_Float,
                    SubType=BoFldSubTypes.st_Quantity
                },

                new UDOTableField
                {
                    Name="WhsCode",
                    Description="Warehouse",
                    Type= BoFieldTypes.db_Alpha,
                    EditSize = 8
                },

                new UDOTableField
                {
                    Name="IsViaMRP",
                    Description="Is Via MRP",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize=1,
                    DefaultValue="N",
                }
            };

            return fields;
        }

        /// <summary>
        /// Left empty because this table declares no child tables.
        /// </summary>
        protected override void SetChildTables()
        {

        }
    }
}
