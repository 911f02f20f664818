/*
 * Defines a master-data lines user table that attaches property conditions to a resource. Each row
 * holds a resource code and a property code, a condition type from a fixed set of valid values, a
 * numeric value and a second "to" value, a unit of measure, a word code and free remarks.
 * CreateUDOTable builds the eight fields with CreateFieldsForTable and a composite unique key with
 * CreateKeysCollection. It then sets the registration and capability flags. SetChildTables adds
 * nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Resources
{
    [TableInstall(2)]
    public partial class ResourcePropertiesTable : UDOManager
    {
        public ResourcePropertiesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            #region  Create Table

            List<IUDOField> fields = CreateFieldsForTable();

            // Unlike the attachments table, this overload also takes the key list. No find columns
            // are passed, which is why CanFind stays off below.
            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_ARSC1";
            #endregion

            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        #region  Create Table Fields

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldsInfo = new List<IUDOField>();

            IUDOField field1 = new UDOTableField();
            field1.SetName("RscCode");
            field1.SetDescription("Resource Code");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(20);
            fieldsInfo.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("PrpCode");
            field2.SetDescription("Property Code");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(20);
            fieldsInfo.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("PrpConType");
            field3.SetDescription("Condition Type");
            field3.SetType(BoFieldTypes.db_Alpha);
            // Two characters bound each stored condition type, so every code returned by
            // ConditionTypes.ValidValues must fit in that width.
            field3.SetEditSize(2);
            field3.ValidValuesMD = ConditionTypes.ValidValues();
            fieldsInfo.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("PrpConValue");
            field4.SetDescription("Condition Value");
            // A float with the quantity subtype stores the value at quantity precision. The
            // default of 0 means a row saved without a value holds zero rather than empty.
            field4.SetType(BoFieldTypes.db_Float);
            field4.SetSubType(BoFldSubTypes.st_Quantity);
            field4.DefaultValue = "0";
            field4.SetEditSize(20);
            fieldsInfo.Add(field4);

            IUDOField field5 = new UDOTableField();
            // This field has the same type, subtype, default and size as PrpConValue, so both
            // values keep identical precision.
            field5.SetName("PrpConValueTo");
            field5.SetDescription("Condition Value To");
            field5.SetType(BoFieldTypes.db_Float);
            field5.SetSubType(BoFldSubTypes.st_Quantity);
            field5.DefaultValue = "0";
            field5.SetEditSize(20);
            fieldsInfo.Add(field5);

            IUDOField field6 = new UDOTableField();
            field6.SetName("UnitOfMeasure");
            field6.SetDescription("Unit of Measure");
            field6.SetType(BoFieldTypes.db_Alpha);
            field6.DefaultValue = "";
            field6.SetEditSize(20);
            fieldsInfo.Add(field6);

            IUDOField field7 = new UDOTableField();
            field7.SetName("WordCode");
            field7.SetDescription("Word Code");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetEditSize(100);
            fieldsInfo.Add(field7);

            IUDOField field8 = new UDOTableField();
            field8.SetName("Remarks");
            field8.SetDescription("Remarks");
            // Memo is used for remarks so their length is not tied to an edit size, which is why
            // no SetEditSize call follows.
            field8.SetType(BoFieldTypes.db_Memo);
            fieldsInfo.Add(field8);

            return fieldsInfo;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keysCollection = new List<IUDOTableKey>();

            // The key combines RscCode and PrpCode and is unique, so one resource may list many
            // properties but each property only once. For example, rows R1/P1 and R1/P2 are
            // accepted, but a second R1/P1 is rejected.
            UDOTableKey key = new UDOTableKey("Index", TableName, new string[] {
            "RscCode",
            "PrpCode"});
            key.Unique = BoYesNoEnum.tYES;
            keysCollection.Add(key);

            return keysCollection;
        }

        #endregion Create Table Fields
    }
}
