/*
 * Describes the licence-plate relation lines of a pick order as a document-lines user-defined
 * object with three short text columns and archiving switched on. CreateUDOTable takes its columns
 * from CreateFieldsForTable and its name, description and object code from the UDOManager base.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PickOrder
{
    public class PickOrderLicencePlateRelationsTable : UDOManager
    {
        public PickOrderLicencePlateRelationsTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();

            // This UDOTable overload is given no find columns and no index list.
            IUDOTable table = new UDOTable(fields, this.TableName, this.TableDescription, BoUTBTableType.bott_DocumentLines);
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            // Archived rows go to DORBEFEN_APOR4.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = "DORBEFEN_APOR4";
            return table;
        }

        /// <summary>
        /// No child tables hang below this lines table.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// LplCode holds up to 8 characters; Type and Closed hold one character each, with no valid
        /// values or default set here.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> result = new List<IUDOField>();

            var lplCode = new UDOTableField();
            lplCode.SetName("LplCode");
            lplCode.SetDescription("RelatedItemCode");
            lplCode.SetType(BoFieldTypes.db_Alpha);
            lplCode.SetEditSize(8);
            result.Add(lplCode);

            var type = new UDOTableField();
            type.SetName("Type");
            type.SetDescription("Licence Plate out type");
            type.SetType(BoFieldTypes.db_Alpha);
            type.SetEditSize(1);
            result.Add(type);

            var closed = new UDOTableField();
            closed.SetName("Closed");
            closed.SetDescription("Closed Lpl");
            closed.SetType(BoFieldTypes.db_Alpha);
            closed.SetEditSize(1);
            result.Add(closed);

            return result;
        }
    }
}
