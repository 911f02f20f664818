/*
 * Describes a checklist master-data object with one header table and no lines. Each record holds
 * MorEntry, RscLine, RscCode, PrpCode and OprCode values together with a Checked flag, a quantity
 * Value, EmplID, and word code and remarks pairs. CreateUDOTable combines the field list from
 * CreateFieldsForHeaderTable with the empty list from CreateFindColumnsList. Unlike the item
 * property object, it declares no keys, no authorization entry and no child tables.
 */
using System.Collections.Generic;

using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using CylaLia.Core.Connection;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemPropertyCheckList
{
    [TableInstall]
    public partial class ItemPropertyCheckListTable : UDOManager
    {
        public ItemPropertyCheckListTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Both lists are built before the UDOTable; find is off here, while archive and close are
        /// on, and the archive table is given as a fixed string instead of the inherited
        /// ArchiveTableName.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> _columnsHeader = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> _findHeader = CreateFindColumnsList();


            UDOTable _UDOTable = new UDOTable(_columnsHeader, _findHeader, TableName, TableDescription, BoUTBTableType.bott_MasterData)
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
                ArchiveTableName = "DORBEFEN_AICH"
            };

            return _UDOTable;
        }


        /// <summary>
        /// Returns an empty list. To offer find, columns must be added here and CanFind in
        /// CreateUDOTable must be switched on as well.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> _otherFindColumns = new List<IUDOFindColumn>();
            //Header columns for find form

            return _otherFindColumns;
        }

        /// <summary>
        /// Returns thirteen fields: four numeric or float, seven alpha and two memo fields.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> _udoFieldsList = new List<IUDOField>();
            //MOR DocEntry
            IUDOField MorEntry = new UDOTableField
            {
                UDFName = "MorEntry",
                Description = "MOR DocEntry",
                FieldType = BoFieldTypes.db_Numeric,
                EditSize = 11,
            };
            // MorEntry, RscLine and EmplID are all numeric with edit size 11.
            _udoFieldsList.Add(MorEntry);

            //RscLine
            IUDOField RscLine = new UDOTableField
            {
                UDFName = "RscLine",
                Description = "RscLine",
                FieldType = BoFieldTypes.db_Numeric,
                EditSize = 11,
            };
            _udoFieldsList.Add(RscLine);

            //RscCode
            IUDOField RscCode = new UDOTableField
            {
                UDFName = "RscCode",
                Description = "RscCode",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 20,
            };
            _udoFieldsList.Add(RscCode);

            //PrpCode
            IUDOField PrpCode = new UDOTableField
            {
                UDFName = "PrpCode",
                Description = "PrpCode",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 20,
            };
            // PrpCode has size 20, matching PrpCode in the item property table, so any property
            // code fits.
            _udoFieldsList.Add(PrpCode);

            //OprCode
            IUDOField OprCode = new UDOTableField
            {
                UDFName = "OprCode",
                Description = "OprCode",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 20,
            };
            _udoFieldsList.Add(OprCode);

            //Checked
            IUDOField Checked = new UDOTableField
            {
                UDFName = "Checked",
                Description = "Checked",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 1,
                DefaultValue = "N",
            };
            // Checked is a one-character alpha flag; a new record gets "N" unless a value is
            // supplied.
            _udoFieldsList.Add(Checked);

            //Value
            IUDOField Value = new UDOTableField
            {
                UDFName = "Value",
                Description = "Value",
                FieldType = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity,
                EditSize = 11,
            };
            // Value is a float with the quantity subtype, so SAP stores it with the company's
            // quantity precision rather than as a plain number.
            _udoFieldsList.Add(Value);

            //EmplID
            IUDOField EmplID = new UDOTableField
            {
                UDFName = "EmplID",
                Description = "EmplID",
                FieldType = BoFieldTypes.db_Numeric,
                EditSize = 11,
            };
            _udoFieldsList.Add(EmplID);

            //WordCode
            IUDOField WordCode = new UDOTableField
            {
                UDFName = "WordCode",
                Description = "WordCode",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 20,
                DefaultValue = ""
            };
            // WordCode has size 20, matching the WordCode column of the item property lines table.
            _udoFieldsList.Add(WordCode);

            //Remarks
            IUDOField Remarks = new UDOTableField
            {
                UDFName = "Remarks",
                Description = "Remarks",
                FieldType = BoFieldTypes.db_Memo,

            };
            // Remarks is a memo field, so no EditSize is set.
            _udoFieldsList.Add(Remarks);

            //CurrentWordCode
            IUDOField CurrentWordCode = new UDOTableField
            {
                UDFName = "CurrentWordCode",
                Description = "CurrentWordCode",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 20,
                DefaultValue = ""
            };
            // CurrentWordCode repeats the type and size of WordCode, and CurrentRemarks below
            // repeats the memo type of Remarks, so values can be copied between each pair without
            // truncation.
            _udoFieldsList.Add(CurrentWordCode);

            //CurrentRemarks
            IUDOField CurrentRemarks = new UDOTableField
            {
                UDFName = "CurrentRemarks",
                Description = "CurrentRemarks",
                FieldType = BoFieldTypes.db_Memo,

            };
            _udoFieldsList.Add(CurrentRemarks);
            return _udoFieldsList;
        }

        protected override void SetChildTables()
        {
            //no lines
        }
    }
}
