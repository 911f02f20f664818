/*
 * Defines a document-lines user table that holds the routing operations of a manufacturing order.
 * Each row carries routing keys, sequence, overlay data, scheduling dates and times, effort,
 * base-row links and quality-control settings. CreateUDOTable gets the field list from
 * CreateFieldsForTable, wraps it in a UDOTable of type bott_DocumentLines, and registers it under
 * TableName and ObjectCode with archiving enabled. SetChildTables adds nothing, so no child tables
 * hang below this one. The class carries the TableInstall attribute.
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
    public partial class ManufacturingOrderRoutingOperationsTable : UDOManager
    {
        /// <summary>
        /// Passes the connection straight to UDOManager and sets up no state of its own.
        /// </summary>
        public ManufacturingOrderRoutingOperationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds a new list on every call, so a caller that changes the result does not affect
        /// later calls. For db_Alpha fields EditSize is the maximum number of characters, and for
        /// db_Numeric fields it is the number of digits. Float, memo and date fields set no size;
        /// the float fields use a subtype instead.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            // Fields reach UDOTable in the order they appear in this initializer, 31 in all. The
            // flags IgnoreYield, HasRelations, QCActive, Rounding and ForceExecOrder are
            // one-character alphas defaulting to "N". RelationType is two characters and defaults
            // to "NO", which exactly fills its EditSize of 2.
            var fields = new List<IUDOField>
            {
            new UDOTableField
            {
                // MorCode (50 characters), RevCode and RtgCode (20 each) and RtgOprCode (10
                // digits) are mirrored further down by BaseMorCode, BaseRevCode, BaseRtgCode and
                // BaseRtgOprCode, with identical types and sizes. A value copied from one set into
                // the other therefore always fits, so resize both sets together. OperStartTime and
                // OperEndTime are db_Date with the st_Time subtype, while OperStartDate and
                // OperEndDate hold the dates separately. TotalSeconds allows 11 digits, up to
                // 99,999,999,999.
                Name = "MorCode",
                Description = "MOR Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "RevCode",
                Description = "Revision Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "RtgCode",
                Description = "Routing Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "RtgOprCode",
                Description = "Routing-Operation Code",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "OprCode",
                Description = "Operation Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "OprSequence",
                Description = "Operation Sequence",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10,
                ValuesHashtable = null
            },

                        new UDOTableField
            {
                Name = "OprOverlayId",
                Description = "Operation Overlay ID",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "OprOverlayCode",
                Description = "Operation Overlay Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "OprOverlayQty",
                Description = "Operation Overlay Quantity",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "Remarks",
                Description = "Remarks",
                Type = BoFieldTypes.db_Memo,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "Status",
                Description = "Status",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 3,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "BaseLine",
                Description = "Base Line",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 5,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "OperStartTime",
                Description = "Operation Start Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            },

            new UDOTableField
            {
                Name = "OperEndTime",
                Description = "Operation End Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            },

            new UDOTableField
            {
                Name = "OperStartDate",
                Description = "Operation Start Date",
                Type = BoFieldTypes.db_Date
            },

            new UDOTableField
            {
                Name = "OperEndDate",
                Description = "Operation End Date",
                Type = BoFieldTypes.db_Date
            },

            new UDOTableField
            {
                Name = "TotalSeconds",
                Description = "Total Effort",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "Origin",
                Description = "Origin",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 7,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "BaseMorCode",
                Description = "Base MOR Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "BaseRevCode",
                Description ="Base Revision Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "BaseRtgCode",
                Description = "Base Routing Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                ValuesHashtable = null
            },

              new UDOTableField
            {
                Name = "BaseRtgOprCode",
                Description ="Base Routing-Operation Code",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10,
                ValuesHashtable = null
            },

                new UDOTableField
            {
                Name = "IgnoreYield",
                Description = "Calculate without Yield",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "N",
                EditSize = 1,
                ValuesHashtable = null
            },

                new UDOTableField
                {
                    Name="HasRelations",
                    Description="HasRelations",
                    Type=BoFieldTypes.db_Alpha,
                    DefaultValue = "N",
                    EditSize = 1,
                },

                new UDOTableField
                {
                    Name="RelationType",
                    Description="RelationType",
                    Type=BoFieldTypes.db_Alpha,
                    DefaultValue = "NO",
                    EditSize = 2,
                },
            #region 3.0 fields
            new UDOTableField
            {
                Name = "QCActive",
                Description = "QC Active",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "N",
                EditSize = 1,
                ValuesHashtable = null
            },
            new UDOTableField
            {
                Name = "Rounding",
                Description = "Rounding",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "N",
                EditSize = 1,
                ValuesHashtable = null
            },
            new UDOTableField
            {
                Name = "Result",
                Description = "Result",
                Type = BoFieldTypes.db_Float,
                SubType=BoFldSubTypes.st_Quantity,
                EditSize = 30,
                ValuesHashtable = null
            },
             new UDOTableField
            {
                Name = "TestProtocolNo",
                Description = "Test Protocol Number",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                ValuesHashtable = null
            },
              new UDOTableField
            {
                Name = "QCTestDocEntry",
                Description = "QC Test DocEntry",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10,
                ValuesHashtable = null
            },
            new UDOTableField
                {
                    Name="ForceExecOrder",
                    Description="Force Execution Order",
                    Type=BoFieldTypes.db_Alpha,
                    DefaultValue = "N",
                    EditSize = 1,
                },
            #endregion

            };

            // Returns all 31 fields; the last six cover the QC and forced-execution settings.
            return fields;
        }


        /// <summary>
        /// Overridden with an empty body because this table declares no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
            // no childs
        }

        /// <summary>
        /// Fields are built first because the UDOTable constructor takes the finished list.
        /// Registration and archive settings are set on the table afterwards.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // bott_DocumentLines makes this a lines table that belongs under a document header
            // rather than a standalone table.
            var table = new CylaLia.Core.DI.Setup.UDO.Model.UDOTable(fields,
                TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            // The registered UDO name reuses TableName and the registered code reuses ObjectCode,
            // which ties the table to that UDO registration.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            // Archiving is switched on, and archived rows go to the table named on the next line.
            // Changing that name points archiving at a different table.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = "DORBEFEN_AMOR12";

            return table;
        }
    }
}
