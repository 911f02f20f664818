/*
 * Describes the line table of the location master data object, where each row pairs an attribute
 * name with a location master data code. It is a MasterDataLines table with no child tables of its
 * own, and LocationMasterDataTable lists this class by type name as its child. CreateUDOTable
 * passes the fields and one unique index to the UDOTable constructor, without a find-column list.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.Database.Tables.Location.LocationMasterData;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Location.LocationMasterData
{
    [TableInstall]
    public partial class LocationMasterDataAttributesTable : UDOManager
    {
        public LocationMasterDataAttributesTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable udoTable = new UDOTable(GetChildFields(),
                                              TableName,
                                              "Location Master Data: Attr.",
                                              BoUTBTableType.bott_MasterDataLines,
                                              GetIndexes())
            {
                RegisteredUDOCode = this.UdoCode,
                RegisteredUDOName = this.TableName,
                ArchiveTableName = this.TableArchiveName,
                CanLog = BoYesNoEnum.tYES
            };

            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var udoFields = new List<IUDOField>();

            IUDOField AttrName = new UDOTableField();
            AttrName.SetName("AttrName");
            AttrName.SetDescription("Attribute Name");
            AttrName.SetType(BoFieldTypes.db_Alpha);
            AttrName.SetEditSize(100);
            udoFields.Add(AttrName);

            IUDOField lmdCode = new UDOTableField();
            lmdCode.SetName("LmdCode");
            lmdCode.SetDescription("Location Master Data Code");
            lmdCode.SetType(BoFieldTypes.db_Alpha);
            lmdCode.SetEditSize(8);
            udoFields.Add(lmdCode);

            return udoFields;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // Composite unique key: the same attribute name may appear under different codes. A
            // second row with AttrName Size and LmdCode L1 is rejected if such a row already
            // exists.
            keys.Add(new UDOTableKey("Index", TableName, new string[] { "AttrName", "LmdCode" }) { Unique = BoYesNoEnum.tYES });
            return keys;
        }

    }
}
