/*
 * Defines a master-data user-defined object whose rows record check data for an operation.
 * CreateUDOTable combines the fields from CreateFieldsForHeaderTable with an empty find-column
 * list, then sets the registration, behaviour flags and a literal archive table name. Each row
 * holds reference fields (MorEntry, RtgOprCode, RtgCode, PrpCode, OprCode), a one-character
 * Checked flag defaulting to N, a quantity Value, an employee id, and WordCode/Remarks pairs that
 * each have a Current variant. Unlike the other tables here, it supplies no index list, no
 * authorization entry and no child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OperationCheckList
{
    [TableInstall]
    public partial class OperationCheckListTable : UDOManager
    {
        public OperationCheckListTable(IUIDIConnection connection) : base(connection)
        {
        }


        /// <summary>
        /// The five-argument constructor is used, so no key collection is passed for this table.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> headerFields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findFields = CreateFindColumnsList();

            IUDOTable udoTable = new UDOTable(headerFields, findFields, TableName, TableDescription,
                BoUTBTableType.bott_MasterData);

            udoTable.RegisteredUDOName = TableName;
            // Registered under ObjectCode, not under UdoCode as the nutrient table is.
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            // Find is off, which matches the empty list returned by CreateFindColumnsList.
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The archive table name is given as a literal here, whereas the nutrient table reads
            // it from ArchiveTableName.
            udoTable.ArchiveTableName = "DORBEFEN_AOCH";

            return udoTable;
        }

        /// <summary>
        /// Returns an empty list, so no column is offered for lookup.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            return findColumns;
        }

        /// <summary>
        /// Numeric fields use an edit size of 11, alpha codes 20, and Checked a single character.
        /// Memo fields carry no size.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fieldCollection = new List<IUDOField>();

            // MorEntry and RtgOprCode are db_Numeric, so they hold integer values (a DocEntry,
            // going by the description). RtgCode, PrpCode and OprCode hold alpha codes instead.
            IUDOField currentField = new UDOTableField();
            currentField.SetName("MorEntry");
            currentField.SetDescription("MOR DocEntry");
            currentField.SetType(BoFieldTypes.db_Numeric);
            currentField.SetEditSize(11);
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("RtgOprCode");
            currentField.SetDescription("RtgOprCode");
            currentField.SetType(BoFieldTypes.db_Numeric);
            currentField.SetEditSize(11);
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("RtgCode");
            currentField.SetDescription("RtgCode");
            currentField.SetType(BoFieldTypes.db_Alpha);
            currentField.SetEditSize(20);
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("PrpCode");
            currentField.SetDescription("PrpCode");
            currentField.SetType(BoFieldTypes.db_Alpha);
            currentField.SetEditSize(20);
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("OprCode");
            currentField.SetDescription("OprCode");
            currentField.SetType(BoFieldTypes.db_Alpha);
            currentField.SetEditSize(20);
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("Checked");
            currentField.SetDescription("Checked");
            currentField.SetType(BoFieldTypes.db_Alpha);
            currentField.SetEditSize(1);
            // A new row holds N in Checked unless a value is written, and the size of 1 allows
            // only a single letter.
            currentField.DefaultValue = "N";
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("Value");
            currentField.SetDescription("Value");
            currentField.SetType(BoFieldTypes.db_Float);
            // The st_Quantity subtype makes this float a quantity-type field rather than a plain
            // number.
            currentField.SetSubType(BoFldSubTypes.st_Quantity);
            currentField.SetEditSize(11);
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("EmplID");
            currentField.SetDescription("EmplID");
            currentField.SetType(BoFieldTypes.db_Numeric);
            currentField.SetEditSize(11);
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("WordCode");
            currentField.SetDescription("WordCode");
            currentField.SetType(BoFieldTypes.db_Alpha);
            currentField.SetEditSize(20);
            // WordCode and CurrentWordCode both receive an explicit DefaultValue, which the alpha
            // code fields above do not.
            currentField.DefaultValue = "";
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("Remarks");
            currentField.SetDescription("Remarks");
            currentField.SetType(BoFieldTypes.db_Memo);
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            // The Current variants sit beside the plain WordCode and Remarks fields, so every row
            // carries two word codes and two memo texts.
            currentField.SetName("CurrentWordCode");
            currentField.SetDescription("CurrentWordCode");
            currentField.SetType(BoFieldTypes.db_Alpha);
            currentField.SetEditSize(20);
            currentField.DefaultValue = "";
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("CurrentRemarks");
            currentField.SetDescription("CurrentRemarks");
            currentField.SetType(BoFieldTypes.db_Memo);
            fieldCollection.Add(currentField);

            return fieldCollection;
        }

        /// <summary>
        /// The check list declares no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
