/*
 * Defines the properties line table of a test protocol template as a bott_MasterDataLines
 * UDOTable. Each row holds a sequence number, a property code, a three-character expression, a
 * numeric range, a validity date range, a unit of measure and a reference code. CreateUDOTable
 * sets only logging and archiving and leaves the other UDOTable flags at their defaults.
 * SetChildTables adds nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocolTemplate
{
    [TableInstall]
    public partial class TestProtocolTemplatePropertiesTable : UDOManager
    {
        public TestProtocolTemplatePropertiesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> childFields = DefineChildFields();
            // Unlike the other tables here, CanArchive is enabled, and the find, delete and other
            // flags are not set explicitly.
            var result = new UDOTable(childFields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = TableName, RegisteredUDOCode = ObjectCode, ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES, CanArchive = BoYesNoEnum.tYES,
            };

            return result;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineChildFields()
        {
            var result = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            // Sequence is a numeric field with edit size 10; nothing here keeps its values unique
            // or contiguous.
            field.SetName("Sequence");
            field.SetDescription("Sequence");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("PrpCode");
            field.SetDescription("Property Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            result.Add(field);

            field = new UDOTableField();
            // Expression holds at most three characters.
            field.SetName("Expression");
            field.SetDescription("Expression");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            result.Add(field);

            field = new UDOTableField();
            // Both range bounds are floats with the quantity subtype, so they follow the company's
            // quantity decimal setting. No rule here requires From to be at most To.
            field.SetName("RangeValueFrom");
            field.SetDescription("Range Value From");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("RangeValueTo");
            field.SetDescription("Range Value To");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(field);

            field = new UDOTableField();
            // The validity dates are date-only fields; nothing here checks that From precedes To.
            field.SetName("ValidFromDate");
            field.SetDescription("Valid From Date");
            field.SetType(BoFieldTypes.db_Date);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("ValidToDate");
            field.SetDescription("Valid To Date");
            field.SetType(BoFieldTypes.db_Date);
            result.Add(field);

            field = new UDOTableField();
            // Unit of measure and reference code are free text of up to 20 characters each.
            field.SetName("UnitOfMeasure");
            field.SetDescription("Unit of Measure");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("RefCode");
            field.SetDescription("Reference Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            result.Add(field);
           

            return result;
        }
    }
}
