/*
 * Defines a master-data lines table in which each row holds one linked tool resource code.
 * CreateUDOTable puts the single field and an empty key list into a UDOTable and sets its flags.
 * No child tables are registered.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Resources
{
    [TableInstall(installLevel: 2)]
    public partial class ResourceLinkedToolsTable:UDOManager
    {
        public ResourceLinkedToolsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var UDOFields = this.CreateFieldsForTable();

            // The key list is empty, so no index is requested, and find is switched off with no
            // find columns supplied.
            var udoTable = new UDOTable(UDOFields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_ARSC2";
            return udoTable;
        }

        /// <summary>
        /// No nested tables hang below this lines table.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var UDOFields = new List<IUDOField>();

            IUDOField LinkToolCode = new UDOTableField();
            LinkToolCode.SetName("LinkToolCode");
            LinkToolCode.SetDescription("Linked Tool Resource Code");
            LinkToolCode.SetType(BoFieldTypes.db_Alpha);
            // Linked tool codes longer than 20 characters do not fit.
            LinkToolCode.SetEditSize(20);
            UDOFields.Add(LinkToolCode);

            return UDOFields;
        }


        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
