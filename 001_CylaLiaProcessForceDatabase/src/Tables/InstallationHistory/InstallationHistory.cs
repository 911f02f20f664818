/*
 * Defines an auto-incrementing user table with no object behind it. Its rows hold a date and a
 * time, a target database version, an SAP user ID, terminal and domain user names, and a client
 * architecture. CreateUDOTable joins the header fields with an empty find-column list into a
 * UDOTable and sets its flags. The class declares no child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.InstallationHistory {
    [TableInstall]
    public partial class InstallationHistory : UDOManager {
        public InstallationHistory(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable() {
            List<IUDOField> fieldsForTable = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumnsCollection = CreateFindColumnsCollection();
            // bott_NoObjectAutoIncrement gives every row an automatically numbered key, so
            // inserting a row needs no Code supplied by the caller.
            IUDOTable udoTable = new UDOTable(fieldsForTable, findColumnsCollection, TableName, TableDescription, BoUTBTableType.bott_NoObjectAutoIncrement) {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO
            };
            return udoTable;
        }

        protected override void SetChildTables() { }

        /// <summary>
        /// Fields are added in the order shown, and each Name becomes a column with a U_ prefix in
        /// SAP Business One.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable() {
            List<IUDOField> l = new List<IUDOField>();

            IUDOField f = new UDOTableField {
                Name = "CreateDate",
                Description = "Date",
                Type = BoFieldTypes.db_Date
            };
            l.Add(f);

            // SAP Business One keeps times in a date-type field marked with the st_Time subtype.
            // So CreateTime holds the time of day, while CreateDate holds the day.
            IUDOField f1 = new UDOTableField {
                Name = "CreateTime",
                Description = "Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            l.Add(f1);

            // The target version is free text of up to 51 characters, so a version string is
            // stored exactly as given rather than parsed into a number.
            IUDOField f2 = new UDOTableField {
                Name = "DbVer",
                Description = "Target Database Version",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 51
            };
            l.Add(f2);

            // The user, terminal and domain names each allow 200 characters, so long qualified
            // names fit without truncation.
            IUDOField f3 = new UDOTableField {
                Name = "SAPUserID",
                Description = "SAP UserID",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 200
            };
            l.Add(f3);

            IUDOField f4 = new UDOTableField {
                Name = "FullServerName",
                Description = "Terminal name",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 200
            };
            l.Add(f4);

            IUDOField f5 = new UDOTableField {
                Name = "DomainUserName",
                Description = "Domain User Name",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 200
            };
            l.Add(f5);

            // EditSize 3 fits exactly the two values named in the description, x86 and x64, since
            // each is three characters long.
            IUDOField f6 = new UDOTableField {
                Name = "ClientArchit",
                Description = "Architecture x86/x64",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 3
            };
            l.Add(f6);

            return l;
        }

        private List<IUDOFindColumn> CreateFindColumnsCollection() {
            // Returns a new empty list on each call, so no find columns are defined for this
            // table.
            List<IUDOFindColumn> l = new List<IUDOFindColumn>();

            return l;
        }
    }
}
