/*
 * Defines a master-data lines table for attachments, where each row holds a full link, a path, a
 * file name and an attachment date. CreateUDOTable combines the field list from
 * CreateFieldsForTable with an empty key list and sets the object services: logging and delete are
 * on, and find, archive, cancel, close, default form and year transfer are off. SetChildTables
 * adds no children.
 */
using CylaLia.Core.Connection;

using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    [TableInstall(2)]
    public partial class AttachmentsTable : UDOManager
    {
        #region Constructors

        public AttachmentsTable(IUIDIConnection connection) : base(connection)
        {
        }

        #endregion Constructors

        #region Overrides

        /// <summary>
        /// Follows the same construction order as the other lines tables: the fields are built
        /// first, then the UDOTable, then the service flags are set.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            var table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());

            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;

            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;

            table.CanArchive = BoYesNoEnum.tNO;

            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;

            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;

            // The archive table name is set here even though CanArchive above is off.
            table.ArchiveTableName = "DORBEFEN_AMIT2";

            return table;
        }

        protected override void SetChildTables()
        {
        }

        #endregion Overrides

        #region Private methods

        /// <summary>
        /// Four columns are added, in the order full path, path, file name, date.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldsCollection = new List<IUDOField>();

            var fullpath = new UDOTableField();
            fullpath.SetName("FullPath");
            fullpath.SetDescription("Full Path");
            // The full path is stored as a memo with the st_Link subtype, so, unlike the fields
            // that follow, it has no edit size limiting its length.
            fullpath.SetType(BoFieldTypes.db_Memo);
            fullpath.SetSubType(BoFldSubTypes.st_Link);
            fieldsCollection.Add(fullpath);

            var path = new UDOTableField();
            path.SetName("Path");
            path.SetDescription("Path");
            path.SetType(BoFieldTypes.db_Alpha);
            path.SetEditSize(250);
            fieldsCollection.Add(path);

            var filename = new UDOTableField();
            filename.SetName("FileName");
            filename.SetDescription("File Name");
            filename.SetType(BoFieldTypes.db_Alpha);
            // The file name allows 254 characters, slightly more than the 250 allowed for Path.
            filename.SetEditSize(254);
            fieldsCollection.Add(filename);

            var attdate = new UDOTableField();
            attdate.SetName("AttDate");
            attdate.SetDescription("Attachment Date");
            // The date column uses db_Date and sets no size or subtype.
            attdate.SetType(BoFieldTypes.db_Date);
            fieldsCollection.Add(attdate);

            return fieldsCollection;
        }

        /// <summary>
        /// No user-defined keys exist for this table, so the list is returned empty.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }

        #endregion Private methods
    }
}
