/*
 * Defines a line table in which each row holds a property code, a three-character expression, a
 * numeric from/to range, a word code, and an actual value in both numeric and word form.
 * CreateUDOTable asks DefineChildFields for the columns and registers them as a
 * bott_MasterDataLines table, so rows belong to a master-data header. Its name, registered code
 * and archive table come from the TableName, ObjectCode and ArchiveTableName members, and logging
 * and archiving are both switched on. SetChildTables is empty because a lines table has no
 * children.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.AdditionalBatchDetails
{
    [TableInstall]
    public partial class AdditionalBatchDetailsPropertiesTable : UDOManager
    {
        /// <summary>
        /// This is the only constructor, so every instance receives an IUIDIConnection, which is
        /// passed straight to UDOManager.
        /// </summary>
        public AdditionalBatchDetailsPropertiesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // CanLog set to tYES keeps a change history for rows of this table. CanArchive set to
            // tYES lets rows be moved to the table named by ArchiveTableName.
            IUDOTable udoTable = new UDOTable(DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tYES,
            };
            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Columns are created in the order they are added here.
        /// </summary>
        private List<IUDOField> DefineChildFields()
        {
            List<IUDOField> childFields = new List<IUDOField>();

            IUDOField prpCodeField = new UDOTableField
            {
                Name = "PrpCode",
                Description = "Property Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            childFields.Add(prpCodeField);

            // EditSize 3 caps the stored expression at three characters.
            IUDOField expression = new UDOTableField
            {
                Name = "Expression",
                Description = "Expression",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 3
            };
            childFields.Add(expression);

            // st_Quantity gives these float columns the quantity decimal precision. From and To
            // are separate columns, so each bound is stored independently.
            IUDOField rangeValueFrom = new UDOTableField
            {
                Name = "RangeValueFrom",
                Description = "Range Value From",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity
            };
            childFields.Add(rangeValueFrom);


            IUDOField rangeValueTo = new UDOTableField
            {
                Name = "RangeValueTo",
                Description = "Range Value To",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity
            };
            childFields.Add(rangeValueTo);

            // WordCode and ActualWordValue are both 100-character text fields, so a value copied
            // from one fits into the other.
            IUDOField wordCode = new UDOTableField
            {
                Name = "WordCode",
                Description = "Word Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            childFields.Add(wordCode);

            // ActualValue uses the same float type and quantity subtype as the range bounds, so
            // all three are stored with the same precision.
            IUDOField actualValue = new UDOTableField
            {
                Name = "ActualValue",
                Description = "Actual Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity
            };
            childFields.Add(actualValue);

            IUDOField actualWordValue = new UDOTableField
            {
                Name = "ActualWordValue",
                Description = "Actual Reference Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            childFields.Add(actualWordValue);

            return childFields;
        }
    }
}
