/*
 * Declares a line table for label data fields. CreateUDOTable builds it from three fields with no
 * keys, no Find columns and no authorization. The class is internal and carries no TableInstall
 * attribute, unlike the other tables here. SetChildTables returns at once, so nothing is nested
 * under it.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PrintLabelDefinition
{
    internal class LabelDataFieldsTable : UDOManager
    {
        public LabelDataFieldsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fieldsForTable = CreateFieldsForTable();
            // Uses the shortest overload, which takes only fields, name, description and table
            // type.
            var udoTable = new UDOTable(fieldsForTable, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Logging, archive, delete and close are enabled; find is off, which fits the absence
            // of Find columns.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // This archive table name is a string literal rather than a class constant, unlike the
            // other tables.
            udoTable.ArchiveTableName = "DORBEFEN_APLD1";
            return udoTable;
        }

        protected override void SetChildTables()
        {
            return;
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var udoFieldList = new List<IUDOField>();
            // LabelDFFieldType is numeric and takes no edit size; the other two fields are alpha,
            // with 100 and 250 characters.
            IUDOField udoField1 = new UDOTableField();
            udoField1.SetName("LabelDFFieldType");
            udoField1.SetDescription("Label Data Field Type");
            udoField1.SetType(BoFieldTypes.db_Numeric);
            udoFieldList.Add(udoField1);
            IUDOField udoField2 = new UDOTableField();
            udoField2.SetName("LabelDFObjectType");
            udoField2.SetDescription("Label Data Field Object Type");
            udoField2.SetType(BoFieldTypes.db_Alpha);
            udoField2.SetEditSize(100);
            udoFieldList.Add(udoField2);
            IUDOField udoField3 = new UDOTableField();
            udoField3.SetName("LabelDFName");
            udoField3.SetDescription("Label Data Field Name");
            udoField3.SetType(BoFieldTypes.db_Alpha);
            udoField3.SetEditSize(250);
            udoFieldList.Add(udoField3);
            return udoFieldList;
        }
    }
}
