/*
 * Defines the QualityPlanLines table, a bott_MasterDataLines table with logging and archiving
 * enabled. Its fields are a letter code, a quantity range, a sample selector, sample counts,
 * acceptance and rejection numbers, and remarks. Unlike the header tables in this document, it
 * declares no find columns, keys or authorizations. SetChildTables is empty, since a lines table
 * has no children of its own.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityPlan
{
    [TableInstall]
    public partial class QualityPlanLinesTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager, which supplies TableName, TableDescription,
        /// ObjectCode and ArchiveTableName.
        /// </summary>
        public QualityPlanLinesTable(IUIDIConnection connection) : base(connection)
        {
        }
        
        protected override IUDOTable CreateUDOTable()
        {
            // This UDOTable overload takes only the fields, names and table type, so no find
            // columns or keys are set for the lines. CanArchive is tYES here, while both header
            // tables in this document set it to tNO.
            var result = new UDOTable(DefineChildFields(), TableName, TableDescription,
                BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tYES,

            };

            return result;
        }

        /// <summary>
        /// Empty because a lines table has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineChildFields()
        {
            // QuantityFrom and QuantityTo are db_Float with the st_Quantity subtype, so they use
            // the company's quantity decimals. The four count fields are db_Numeric with an edit
            // size of 11. Sample allows only "1" (First) and defaults to it, so adding another
            // sample value means extending its ValidValuesMD.
            var result = new List<IUDOField>
            {
                new UDOTableField
                {
                    // The valid values restrict this one-character field to 18 letters, A through
                    // S with O absent. Each value's description equals the value itself, and new
                    // rows default to A.
                    Name = "LetterCode",
                    Description = "Letter Code",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 1,
                    ValidValuesMD =
                    {
                        { "A", "A" },
                        { "B", "B" },
                        { "C", "C" },
                        { "D", "D" },
                        { "E", "E" },
                        { "F", "F" },
                        { "G", "G" },
                        { "H", "H" },
                        { "I", "I" },
                        { "J", "J" },
                        { "K", "K" },
                        { "L", "L" },
                        { "M", "M" },
                        { "N", "N" },
                        { "P", "P" },
                        { "Q", "Q" },
                        { "R", "R" },
                        { "S", "S" },
                    },
                    DefaultValue = "A"
                },
                new UDOTableField
                {
                    Name = "QuantityFrom",
                    Description = "Quantity From",
                    Type = BoFieldTypes.db_Float,
                    SubType = BoFldSubTypes.st_Quantity
                },

                new UDOTableField
                {
                    Name = "QuantityTo", Description = "Quantity To", Type = BoFieldTypes.db_Float,
                    SubType = BoFldSubTypes.st_Quantity
                },
                new UDOTableField
                {
                    Name = "Sample",
                    Description = "Sample",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 1,
                    ValidValuesMD =
                    {
                        { "1", "First" },
                    },
                    DefaultValue = "1"
                },
                new UDOTableField
                {
                    Name = "NumberOfSamples",
                    Description = "Number Of Samples",
                    Type = BoFieldTypes.db_Numeric,
                    EditSize = 11
                },
                new UDOTableField
                {
                    Name = "CumulativeNumberOfSamples",
                    Description = "Cumulative Number Of Samples",
                    Type = BoFieldTypes.db_Numeric,
                    EditSize = 11
                },
                new UDOTableField
                {
                    Name = "AcceptanceNumber",
                    Description = "Acceptance Number",
                    Type = BoFieldTypes.db_Numeric,
                    EditSize = 11
                },
                new UDOTableField
                {
                    Name = "RejectionNumber",
                    Description = "Rejection Number",
                    Type = BoFieldTypes.db_Numeric,
                    EditSize = 11
                },               
                new UDOTableField
                {
                    Name = "Remarks",
                    Description = "Remarks",
                    Type = BoFieldTypes.db_Memo
                },
            };
            return result;
        }
    }
}
