/*
 * Describes a master-data user-defined object that holds named location attributes, for
 * installation in the SAP Business One company database. CreateUDOTable builds one UDOTable from
 * three private builders: the header fields, the columns shown in the find dialog, and a unique
 * index. SetChildTables adds nothing, so the object has no line tables. Each builder returns a
 * fresh list, so the builders can be called in any order.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Location.LocationAttribute
{
    [TableInstall]
    public partial class LocationAttributeTable : UDOManager
    {
        public LocationAttributeTable(IUIDIConnection company) : base(company) { }

        protected override IUDOTable CreateUDOTable()
        {
            // The flags allow logging, finding and deleting records. Archiving, cancelling,
            // closing, year transfer and a generated default form are switched off.
            IUDOTable udoTable = new UDOTable(GetHeaderFields(),
                                              GetFindColumns(),
                                              TableName,
                                              TableDescription,
                                              BoUTBTableType.bott_MasterData,
                                              GetIndexes())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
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
        }

        private List<IUDOField> GetHeaderFields()
        {
            var udoFields = new List<IUDOField>();

            // Field names are given without the U_ prefix. SAP Business One adds that prefix to
            // user fields, which is why GetFindColumns refers to U_AttrName.
            IUDOField AttrName = new UDOTableField();
            AttrName.SetName("AttrName");
            AttrName.SetDescription("Attribute Name");
            AttrName.SetType(BoFieldTypes.db_Alpha);
            AttrName.SetEditSize(100);
            udoFields.Add(AttrName);


            IUDOField AttrDescription = new UDOTableField();
            AttrDescription.SetName("AttrDescription");
            AttrDescription.SetDescription("Attribute Description");
            AttrDescription.SetType(BoFieldTypes.db_Alpha);
            AttrDescription.SetEditSize(250);
            udoFields.Add(AttrDescription);

            return udoFields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            var tFindColumns = new List<IUDOFindColumn>();

            IUDOFindColumn col1 = new UDOFindColumn();
            // Code is the object's built-in key column, so it needs no field definition in
            // GetHeaderFields.
            col1.SetColumnAlias("Code");
            col1.SetColumnDescription("Code");
            tFindColumns.Add(col1);

            IUDOFindColumn col2 = new UDOFindColumn();
            col2.SetColumnAlias("U_AttrName");
            col2.SetColumnDescription("Attribute Name");
            tFindColumns.Add(col2);

            return tFindColumns;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // Unique key on AttrName: two attributes with the same name, for example two records
            // both named Colour, cannot be stored.
            keys.Add(new UDOTableKey("Index", TableName, new string[] { "AttrName" }) { Unique = BoYesNoEnum.tYES });
            return keys;
        }

    }
}
