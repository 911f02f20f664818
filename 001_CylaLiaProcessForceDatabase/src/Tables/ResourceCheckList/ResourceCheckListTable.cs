/*
 * Declares a master-data user table for resource checklist rows and registers it as a user-defined
 * object. The class is marked [TableInstall]. CreateUDOTable builds the header field list and an
 * empty find-column list, then wraps both in a UDOTable whose object initializer sets the
 * registered name and code and the object's options. No child tables, indexes or authorizations
 * are declared, so every column lives on the single header table.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ResourceCheckList
{
    [TableInstall]
    public partial class ResourceCheckListTable : UDOManager
    {
        /// <summary>
        /// Passes the connection straight to the UDOManager base; the constructor keeps no state of
        /// its own.
        /// </summary>
        public ResourceCheckListTable(IUIDIConnection connection) : base(connection)
        {

        }

        /// <summary>
        /// The object initializer runs after the UDOTable constructor, so these settings are
        /// applied on top of whatever the constructor set. Finding is off, which matches the empty
        /// find-column list; logging, archiving, deleting and closing are on. The archive table
        /// name is a literal here, while the vehicle inspection tables take it from an
        /// ArchiveTableName member.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var headerFieldsList = CreateFieldsForHeaderTable();
            var udoFindColumnsList = CreateFindColumnsList();
            var table = new UDOTable(headerFieldsList, udoFindColumnsList, TableName, TableDescription, BoUTBTableType.bott_MasterData)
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
                ArchiveTableName = "DORBEFEN_ARCH",
            };

            return table;
        }

        /// <summary>
        /// Returns a new, empty list, so the object is registered with no find columns, in line
        /// with CanFind set to tNO.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();


            return findColumns;
        }

        /// <summary>
        /// Builds the header columns in the order they are added. Each UDOTableField gets a name, a
        /// description, a type and, for every type except memo, an edit size. Alpha codes use 20
        /// characters and numeric references use 11.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            #region RscCode

            IUDOField RscCode = new UDOTableField();
            RscCode.SetName("RscCode");
            RscCode.SetDescription("Resource Code");
            RscCode.SetType(BoFieldTypes.db_Alpha);
            RscCode.SetEditSize(20);
            fields.Add(RscCode);
            #endregion

            #region MorEntry

            // MorEntry, RtgOprCode, RtopRscCode and EmplID are db_Numeric with edit size 11, so
            // they hold whole numbers rather than text codes like RscCode or RtgCode.
            IUDOField MorEntry = new UDOTableField();
            MorEntry.SetName("MorEntry");
            MorEntry.SetDescription("MOR DocEntry");
            MorEntry.SetType(BoFieldTypes.db_Numeric);
            MorEntry.SetEditSize(11);
            fields.Add(MorEntry);
            #endregion

            #region RtgOprCode

            IUDOField RtgOprCode = new UDOTableField();
            RtgOprCode.SetName("RtgOprCode");
            RtgOprCode.SetDescription("RtgOprCode");
            RtgOprCode.SetType(BoFieldTypes.db_Numeric);
            RtgOprCode.SetEditSize(11);
            fields.Add(RtgOprCode);
            #endregion

            #region RtopRscCode

            IUDOField RtopRscCode = new UDOTableField();
            RtopRscCode.SetName("RtopRscCode");
            RtopRscCode.SetDescription("RtopRscCode");
            RtopRscCode.SetType(BoFieldTypes.db_Numeric);
            RtopRscCode.SetEditSize(11);
            fields.Add(RtopRscCode);
            #endregion

            #region RtgCode

            IUDOField RtgCode = new UDOTableField();
            RtgCode.SetName("RtgCode");
            RtgCode.SetDescription("RtgCode");
            RtgCode.SetType(BoFieldTypes.db_Alpha);
            RtgCode.SetEditSize(20);
            fields.Add(RtgCode);
            #endregion

            #region PrpCode

            IUDOField PrpCode = new UDOTableField();
            PrpCode.SetName("PrpCode");
            PrpCode.SetDescription("PrpCode");
            PrpCode.SetType(BoFieldTypes.db_Alpha);
            PrpCode.SetEditSize(20);
            fields.Add(PrpCode);
            #endregion

            #region OprCode

            IUDOField OprCode = new UDOTableField();
            OprCode.SetName("OprCode");
            OprCode.SetDescription("OprCode");
            OprCode.SetType(BoFieldTypes.db_Alpha);
            OprCode.SetEditSize(20);
            fields.Add(OprCode);
            #endregion

            #region Checked


            // Checked is a one-character alpha flag with default "N", so a row saved without a
            // value for it stores N.
            IUDOField Checked = new UDOTableField();
            Checked.SetName("Checked");
            Checked.SetDescription("Checked");
            Checked.SetType(BoFieldTypes.db_Alpha);
            Checked.SetEditSize(1);
            Checked.DefaultValue = "N";
            fields.Add(Checked);
            #endregion

            #region Value


            IUDOField Value = new UDOTableField();
            Value.SetName("Value");
            Value.SetDescription("Value");
            // Value is the only float column; the quantity subtype makes it use the company's
            // quantity decimal setting, and edit size 11 is set alongside.
            Value.SetType(BoFieldTypes.db_Float);
            Value.SetSubType(BoFldSubTypes.st_Quantity);
            Value.SetEditSize(11);
            fields.Add(Value);
            #endregion

            #region EmplID


            IUDOField EmplID = new UDOTableField();
            EmplID.SetName("EmplID");
            EmplID.SetDescription("EmplID");
            EmplID.SetType(BoFieldTypes.db_Numeric);
            EmplID.SetEditSize(11);
            fields.Add(EmplID);
            #endregion

            #region WordCode
            IUDOField WordCode = new UDOTableField();
            WordCode.SetName("WordCode");
            WordCode.SetDescription("WordCode");
            WordCode.SetType(BoFieldTypes.db_Alpha);
            WordCode.SetEditSize(20);
            WordCode.DefaultValue = "";
            fields.Add(WordCode);
            #endregion

            #region Remarks

            // Memo fields take no edit size, which is why none is set here or on CurrentRemarks.
            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(BoFieldTypes.db_Memo);
            fields.Add(Remarks);
            #endregion

            #region CurrentWordCode

            // CurrentWordCode and CurrentRemarks repeat the types and sizes of WordCode and
            // Remarks, so the table holds two such pairs side by side.
            IUDOField CurrentWordCode = new UDOTableField();
            CurrentWordCode.SetName("CurrentWordCode");
            CurrentWordCode.SetDescription("CurrentWordCode");
            CurrentWordCode.SetType(BoFieldTypes.db_Alpha);
            CurrentWordCode.SetEditSize(20);
            CurrentWordCode.DefaultValue = "";
            fields.Add(CurrentWordCode);
            #endregion

            #region CurrentRemarks

            IUDOField CurrentRemarks = new UDOTableField();
            CurrentRemarks.SetName("CurrentRemarks");
            CurrentRemarks.SetDescription("CurrentRemarks");
            CurrentRemarks.SetType(BoFieldTypes.db_Memo);
            fields.Add(CurrentRemarks);
            #endregion

            return fields;
        }

        /// <summary>
        /// Adds no child tables, so the object consists of the header table only.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
