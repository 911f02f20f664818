/*
 * Defines the resource check-list master-data object, a flat header table with no child tables.
 * CreateUDOTable collects fourteen fields from CreateFieldsForHeaderTable. These tie a resource to
 * a MOR document entry and to routing, operation and property codes. They also hold a check flag,
 * a quantity value, an employee id, and two pairs of word code and remarks. The find list is empty
 * and CanFind is off, so no find columns are registered.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ResourceCheckList
{
    [TableInstall]
    public class ResourceCheckListTable : UDOManager
    {
        public ResourceCheckListTable(IUIDIConnection connection): base(connection)
        {
        }
        /// <summary>
        /// Unlike the two reason tables, find is turned off here. Logging, archive, delete and
        /// close stay on, and archived rows go to the table named in ArchiveTableName.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fieldCollection = CreateFieldsForHeaderTable();
            var findColumnList = CreateFindColumnsList();
            var udo = new UDOTable(fieldCollection, findColumnList, TableName, TableDescription, BoUTBTableType.bott_MasterData)
                         {
                             RegisteredUDOName = TableName,
                             RegisteredUDOCode = ObjectCode,
                             CanLog = BoYesNoEnum.tYES,
                             CanFind = BoYesNoEnum.tNO,
                             CanArchive = BoYesNoEnum.tYES,
                             CanCancel = BoYesNoEnum.tNO,
                             CanDelete = BoYesNoEnum.tYES,
                             CanClose = BoYesNoEnum.tYES,
                             CanCreateDefaultForm = BoYesNoEnum.tNO,
                             CanYearTransfer = BoYesNoEnum.tNO,
                             ArchiveTableName = "DORBEFEN_ARCH"
                         };

            return udo;
        }
            
            
        /// <summary>
        /// Returns an empty list on every call, which agrees with CanFind being tNO in
        /// CreateUDOTable.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var columnCollection = new List<IUDOFindColumn>();
            
            return columnCollection;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fieldList = new List<IUDOField>();

            // Resource, routing, property and operation codes are alphanumeric, with room for 20
            // characters each.
            IUDOField field1 = new UDOTableField();
            field1.SetName("RscCode");
            field1.SetDescription("Resource Code");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(20);
            fieldList.Add(field1);

            // MorEntry stores a document entry number rather than a code, so it is numeric with
            // edit size 11. RtgOprCode, RtopRscCode and EmplID use the same numeric size.
            IUDOField field2 = new UDOTableField();
            field2.SetName("MorEntry");
            field2.SetDescription("MOR DocEntry");
            field2.SetType(BoFieldTypes.db_Numeric);
            field2.SetEditSize(11);
            fieldList.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("RtgOprCode");
            field3.SetDescription("RtgOprCode");
            field3.SetType(BoFieldTypes.db_Numeric);
            field3.SetEditSize(11);
            fieldList.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("RtopRscCode");
            field4.SetDescription("RtopRscCode");
            field4.SetType(BoFieldTypes.db_Numeric);
            field4.SetEditSize(11);
            fieldList.Add(field4);

            IUDOField field5 = new UDOTableField();
            field5.SetName("RtgCode");
            field5.SetDescription("RtgCode");
            field5.SetType(BoFieldTypes.db_Alpha);
            field5.SetEditSize(20);
            fieldList.Add(field5);

            IUDOField field6 = new UDOTableField();
            field6.SetName("PrpCode");
            field6.SetDescription("PrpCode");
            field6.SetType(BoFieldTypes.db_Alpha);
            field6.SetEditSize(20);
            fieldList.Add(field6);

            IUDOField field7 = new UDOTableField();
            field7.SetName("OprCode");
            field7.SetDescription("OprCode");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetEditSize(20);
            fieldList.Add(field7);

            // Checked is a one-character flag that starts as "N" when a row is added without a
            // value.
            IUDOField field8 = new UDOTableField();
            field8.SetName("Checked");
            field8.SetDescription("Checked");
            field8.SetType(BoFieldTypes.db_Alpha);
            field8.SetEditSize(1);
            field8.DefaultValue = "N";
            fieldList.Add(field8);

            // Value is a floating-point field with the quantity subtype, so it follows the
            // quantity number format rather than price or amount formats.
            IUDOField field9 = new UDOTableField();
            field9.SetName("Value");
            field9.SetDescription("Value");
            field9.SetType(BoFieldTypes.db_Float);
            field9.SetSubType(BoFldSubTypes.st_Quantity);
            field9.SetEditSize(11);
            fieldList.Add(field9);

            IUDOField field10 = new UDOTableField();
            field10.SetName("EmplID");
            field10.SetDescription("EmplID");
            field10.SetType(BoFieldTypes.db_Numeric);
            field10.SetEditSize(11);
            fieldList.Add(field10);

            // WordCode and CurrentWordCode default to an empty string. Remarks and CurrentRemarks
            // are memo fields with no edit size, so the Current pair matches the WordCode and
            // Remarks pair in type and size.
            IUDOField field11 = new UDOTableField();
            field11.SetName("WordCode");
            field11.SetDescription("WordCode");
            field11.SetType(BoFieldTypes.db_Alpha);
            field11.SetEditSize(20);
            field11.DefaultValue = "";
            fieldList.Add(field11);

            IUDOField field12 = new UDOTableField();
            field12.SetName("Remarks");
            field12.SetDescription("Remarks");
            field12.SetType(BoFieldTypes.db_Memo);
            fieldList.Add(field12);

            IUDOField field13 = new UDOTableField();
            field13.SetName("CurrentWordCode");
            field13.SetDescription("CurrentWordCode");
            field13.SetType(BoFieldTypes.db_Alpha);
            field13.SetEditSize(20);
            field13.DefaultValue = "";
            fieldList.Add(field13);

            IUDOField field14 = new UDOTableField();
            field14.SetName("CurrentRemarks");
            field14.SetDescription("CurrentRemarks");
            field14.SetType(BoFieldTypes.db_Memo);
            fieldList.Add(field14);

            return fieldList;
        }
        
        protected override void SetChildTables()
        {
        }

    }
}
