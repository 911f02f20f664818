/*
 * Defines the line table under the item property object, holding one WordCode column per line;
 * ItemPropertyTable registers it by this class name in its SetChildTables.
 */
using System.Collections.Generic;

using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using CylaLia.Core.Connection;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemProperty
{
    [TableInstall]
    public partial class ItemPropertyWordsTable : UDOManager
    {
        public ItemPropertyWordsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // This overload takes no find columns and no keys, and bott_MasterDataLines makes its
            // rows lines of a master data record rather than standalone records.
            IUDOTable _UDOTable = new UDOTable(DefineChildFields(), TableName, TableDescription,
                                    BoUTBTableType.bott_MasterDataLines)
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

            return _UDOTable;
        }

        /// <summary>
        /// Empty because this lines table has no children of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineChildFields()
        {
            List<IUDOField> _fields = new List<IUDOField>();

            IUDOField _PrpCode = new UDOTableField
            {
                UDFName = "WordCode",
                Description = "Word Code",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            // WordCode has size 20, the same as the WordCode field in the checklist table, so a
            // code fits in either.
            _fields.Add(_PrpCode);

            return _fields;
        }


    }
}
