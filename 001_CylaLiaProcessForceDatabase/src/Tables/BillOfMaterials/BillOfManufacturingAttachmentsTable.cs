/*
 * Defines the SAP Business One user table for the attachment lines of a bill of manufacturing.
 * CreateUDOTable takes the four columns built by CreateFieldsForTable and wraps them in a
 * master-data-lines table whose name, description and registered UDO code come from constants
 * declared elsewhere in the class. It also marks the table as archivable into "DORBEFEN_ABOM7",
 * and SetChildTables adds nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    [TableInstall]
    public partial class BillOfManufacturingAttachmentsTable : UDOManager
    {

        public BillOfManufacturingAttachmentsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Passes no connection, so the base class's parameterless constructor runs implicitly.
        /// </summary>
        public BillOfManufacturingAttachmentsTable()
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();

            var tbl = new UDOTable(fields, ROW_TABLE_BOM_ATTACHMENTS_NAME, ROW_TABLE_BOM_ATTACHMENTS_DESCRIPTION, BoUTBTableType.bott_MasterDataLines);
            tbl.RegisteredUDOName = ROW_TABLE_BOM_ATTACHMENTS_NAME;
            tbl.RegisteredUDOCode = ROW_TABLE_BOM_ATTACHMENTS_DEFAULT_CODE;
            tbl.CanArchive = BoYesNoEnum.tYES;
            tbl.ArchiveTableName = "DORBEFEN_ABOM7";
            return tbl;
        }

        /// <summary>
        /// Each column block starts with a new UDOTableField before calling its setters, because
        /// reusing the previous instance would change an entry already in the list.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var lstFields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("FullPath");
            field.SetDescription("Full Path");
            // FullPath is a memo with the link subtype and so gets no edit size, while the
            // separate path and file name columns are alphanumerics capped at 250 and 254
            // characters.
            field.SetType(BoFieldTypes.db_Memo);
            field.SetSubType(BoFldSubTypes.st_Link);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("AttPath");
            field.SetDescription("Path");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(250);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("AttFileName");
            field.SetDescription("File Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(254);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("AttDate");
            field.SetDescription("Attachment Date");
            field.SetType(BoFieldTypes.db_Date);
            lstFields.Add(field);

            return lstFields;
        }

        protected override void SetChildTables()
        {

        }
    }
}
