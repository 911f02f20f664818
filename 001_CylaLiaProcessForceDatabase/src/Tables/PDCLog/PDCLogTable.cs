/*
 * Defines a header-only master-data user table and the user-defined object registered on it, with
 * nine header columns. CreateUDOTable is the entry point. It collects the fields from
 * CreateFieldsForHeaderTable, an empty find-column list and an empty key list, and hands them to
 * the UDOTable constructor. It then sets the object's capability flags. SetChildTables adds
 * nothing, so the object has no line tables.
 */
using System;
using System.Collections.Generic;
using SAPbobsCOM;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.Database.Tables.PDCLog {
    [TableInstall]
    public partial class PDCLogTable : UDOManager {
        public PDCLogTable(IUIDIConnection connection) : base(connection) {}

        protected override IUDOTable CreateUDOTable() {
            List<IUDOField> lookUpFieldsCollection = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumnsCollection = CreateFindColumnsCollection();
            // bott_MasterData gives the table the Code and Name columns of a master-data user
            // table, not document numbering. The key list passed last is empty.
            IUDOTable table = new UDOTable(lookUpFieldsCollection, findColumnsCollection, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());

            // The object is registered under TableName, so the object and its table share one
            // name; ObjectCode becomes its code.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            // Change logging and Find mode are off, which fits the empty list from
            // CreateFindColumnsCollection. Archiving is the only flag set to tYES in this method.
            table.CanLog = BoYesNoEnum.tNO;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            // Canel Document
            table.CanCancel = BoYesNoEnum.tNO;
            // With Delete, Cancel and Close all off, rows written here can't be removed or closed
            // through the object.
            table.CanDelete = BoYesNoEnum.tNO;
            //Close Document
            table.CanClose = BoYesNoEnum.tNO;
            // Can Create Default Form?
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            // Delete own cration from year transfer
            table.CanYearTransfer = BoYesNoEnum.tNO;
            //Archive Table Name
            table.ArchiveTableName = "DORBEFEN_APDL";
            return table;
        }

        /// <summary>
        /// No child tables are attached, so all nine fields sit on the header row.
        /// </summary>
        protected override void SetChildTables() { }

        private List<IUDOField> CreateFieldsForHeaderTable() {
            List<IUDOField> fieldsCollection = new List<IUDOField>();

            // Each field follows the same steps: name, description, type, edit size, then added to
            // the list. EmplID is an 11-digit numeric column.
            IUDOField emplID = new UDOTableField();
            emplID.SetName("EmplID");
            emplID.SetDescription("Shift Code");
            emplID.SetType(BoFieldTypes.db_Numeric);
            emplID.SetEditSize(11);        
            fieldsCollection.Add(emplID);

            IUDOField pdcLogin = new UDOTableField();
            pdcLogin.SetName("PDCLogin");
            pdcLogin.SetDescription("PDC Login");
            pdcLogin.SetType(BoFieldTypes.db_Alpha);
            pdcLogin.SetEditSize(35);
            fieldsCollection.Add(pdcLogin);

            // ActType and DirAcces are one-character alpha columns, so each holds a single code
            // character.
            IUDOField actType = new UDOTableField();
            actType.SetName("ActType");
            actType.SetDescription("Action Type");
            actType.SetType(BoFieldTypes.db_Alpha);
            actType.SetEditSize(1);
            fieldsCollection.Add(actType);

            IUDOField directAccess = new UDOTableField();
            directAccess.SetName("DirAcces");
            directAccess.SetDescription("Direct Acces");
            directAccess.SetType(BoFieldTypes.db_Alpha);
            directAccess.SetEditSize(1);
            fieldsCollection.Add(directAccess);

            // Client and User take up to 254 characters each.
            IUDOField client = new UDOTableField();
            client.SetName("Client");
            client.SetDescription("Client");
            client.SetType(BoFieldTypes.db_Alpha);
            client.SetEditSize(254);
            fieldsCollection.Add(client);

            IUDOField user = new UDOTableField();
            user.SetName("User");
            user.SetDescription("user");
            user.SetType(BoFieldTypes.db_Alpha);
            user.SetEditSize(254);
            fieldsCollection.Add(user);

            IUDOField sapUsrId = new UDOTableField();
            sapUsrId.SetName("SAPUSerID");
            sapUsrId.SetDescription("SAPUSerID");
            sapUsrId.SetType(BoFieldTypes.db_Numeric);
            sapUsrId.SetEditSize(11);
            fieldsCollection.Add(sapUsrId);

            // Date and Time are both db_Date columns. Only the st_Time subtype set on Time makes
            // it store a time of day.
            IUDOField date = new UDOTableField();
            date.SetName("Date");
            date.SetDescription("Date");
            date.SetType(BoFieldTypes.db_Date);
            date.SetEditSize(1);
            fieldsCollection.Add(date);

            IUDOField time = new UDOTableField();
            time.SetName("Time");
            time.SetDescription("Time");
            time.SetType(BoFieldTypes.db_Date);
            time.SetSubType(BoFldSubTypes.st_Time);
            time.SetEditSize(1);
            fieldsCollection.Add(time);

            return fieldsCollection;
        }


        /// <summary>
        /// Returns an empty list, so the object declares no find columns.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection() {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            return findColumns;
        }

        /// <summary>
        /// Returns an empty list, so no unique keys are declared beyond the table's own Code.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection() {
            List<IUDOTableKey> keysCollection = new List<IUDOTableKey>();

            return keysCollection;
        }
    }
}
