/*
 * Declares the line table that holds subgroups of an item property group. CreateUDOTable builds
 * three alpha fields and a unique index on SubGrpCode. It returns a bott_MasterDataLines UDOTable
 * with no Find columns and no authorization entry. ItemPropertyGroupTable names this class in its
 * ChildTablesClasses list. TableName, TableDescription, ObjectCode and ArchiveTableName are
 * members of this partial class.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemPropertyGroup
{
    [TableInstall]
    public partial class ItemPropertyGroupSubgroupsTable : UDOManager
    {
        public ItemPropertyGroupSubgroupsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var childFields = DefineChildFields();
            var keys = DefineKeys();
            // This overload takes no Find-column list, so no search columns are defined for the
            // lines.
            var childUdoTable = new UDOTable(childFields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines,
                keys);
            // Logging, find and delete are enabled; the other capabilities stay off.
            childUdoTable.RegisteredUDOName = TableName;
            childUdoTable.RegisteredUDOCode = ObjectCode;
            childUdoTable.ArchiveTableName = ArchiveTableName;
            childUdoTable.CanLog = BoYesNoEnum.tYES;
            childUdoTable.CanFind = BoYesNoEnum.tYES;
            childUdoTable.CanArchive = BoYesNoEnum.tNO;
            childUdoTable.CanCancel = BoYesNoEnum.tNO;
            childUdoTable.CanDelete = BoYesNoEnum.tYES;
            childUdoTable.CanClose = BoYesNoEnum.tNO;
            childUdoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            childUdoTable.CanYearTransfer = BoYesNoEnum.tNO;
            return childUdoTable;
        }

        /// <summary>
        /// Empty: no tables are nested under this one.
        /// </summary>
        protected override void SetChildTables()
        {
            
        }

        /// <summary>
        /// Code, name and description are alpha fields of 20, 100 and 250 characters, the same
        /// widths as the group header fields.
        /// </summary>
        private List<IUDOField> DefineChildFields()
        {
            var fields = new List<IUDOField>();
            IUDOField udoField1 = new UDOTableField();
            udoField1.SetName("SubGrpCode");
            udoField1.SetDescription("Subgroup Code");
            udoField1.SetType(BoFieldTypes.db_Alpha);
            udoField1.SetEditSize(20);
            fields.Add(udoField1);
            IUDOField udoField2 = new UDOTableField();
            udoField2.SetName("SubGrpName");
            udoField2.SetDescription("Subgroup Name");
            udoField2.SetType(BoFieldTypes.db_Alpha);
            udoField2.SetEditSize(100);
            fields.Add(udoField2);
            IUDOField udoField3 = new UDOTableField();
            udoField3.SetName("SubGrpDescription");
            udoField3.SetDescription("Subgroup Description");
            udoField3.SetType(BoFieldTypes.db_Alpha);
            udoField3.SetEditSize(250);
            fields.Add(udoField3);
            return fields;
        }

        /// <summary>
        /// Declares a unique index named Index on SubGrpCode, so two subgroup rows cannot share a
        /// code. The key names the field without the U_ prefix.
        /// </summary>
        private List<IUDOTableKey> DefineKeys()
        {
            var list = new List<IUDOTableKey>();
            var udoTableKey = new UDOTableKey("Index", TableName, new[] {"SubGrpCode"});
            udoTableKey.Unique = BoYesNoEnum.tYES;
            list.Add(udoTableKey);
            return list;
        }
    }
}
