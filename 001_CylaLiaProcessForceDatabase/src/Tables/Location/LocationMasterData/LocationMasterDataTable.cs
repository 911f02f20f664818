/*
 * Describes the header of the location master data user-defined object, a master-data record keyed
 * by a location code, with LocationMasterDataAttributesTable as its line table. CreateUDOTable
 * builds the UDOTable from the header field, two find columns and a unique key, and sets which
 * operations are allowed. SetChildTables records the child by class name in ChildTablesClasses, so
 * renaming that class changes the stored string.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Database.Tables.Location.LocationMasterData;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Location.LocationMasterData
{
    [TableInstall]
    public partial class LocationMasterDataTable : UDOManager
    {
        public LocationMasterDataTable(IUIDIConnection company) : base(company) { }

        protected override IUDOTable CreateUDOTable()
        {

            // Logging, find and delete are allowed. Archive, cancel, close, year transfer and a
            // default form are not.
            IUDOTable udoTable = new UDOTable(GetHeaderFields(),
                                              GetFindColumns(),
                                              TableName,
                                              "Location Master Data",
                                              BoUTBTableType.bott_MasterData,
                                              GetKeys())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = UdoCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO
            };
            return udoTable;
        }
        protected override void SetChildTables()
        {
            // typeof(...).Name yields the bare class name, LocationMasterDataAttributesTable,
            // without its namespace.
            ChildTablesClasses.AddRange(new string[]
            {
                typeof(LocationMasterDataAttributesTable).Name
            });
        }

        private List<IUDOField> GetHeaderFields()
        {
            var udoFields = new List<IUDOField>();

            IUDOField locCode = new UDOTableField();
            locCode.SetName("LocCode");
            locCode.SetDescription("Location Code");
            locCode.SetType(BoFieldTypes.db_Alpha);
            // Location codes are limited to 8 characters, the same size used for LocCode in
            // LocationQueueLocationsTable and for LmdCode in the attributes table.
            locCode.SetEditSize(8);
            udoFields.Add(locCode);


            return udoFields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            var tFindColumns = new List<IUDOFindColumn>();

            IUDOFindColumn col1 = new UDOFindColumn();
            col1.SetColumnAlias("Code");
            col1.SetColumnDescription("Code");
            tFindColumns.Add(col1);

            IUDOFindColumn col2 = new UDOFindColumn();
            // The alias uses the U_ prefix because SAP Business One stores user fields with it;
            // the field itself is declared as LocCode.
            col2.SetColumnAlias("U_LocCode");
            col2.SetColumnDescription("Location Code");
            tFindColumns.Add(col2);

            return tFindColumns;
        }

        private List<IUDOTableKey> GetKeys()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // Unique key: each location code can head only one master data record.
            keys.Add(new UDOTableKey("Index", TableName, new string[] { "LocCode" }) { Unique =BoYesNoEnum.tYES });
            return keys;
        }
    }
}
