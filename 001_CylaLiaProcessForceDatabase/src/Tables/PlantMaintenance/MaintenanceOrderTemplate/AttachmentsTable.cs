/*
 * Defines the schema of a lines-type user table that holds file attachments, each row carrying a
 * link path, a file name and an attachment date. CreateUDOTable is the entry point. It first
 * builds the three field definitions, then wraps them with the inherited table name and
 * description, the master-data-lines table type and an empty key list. Last, it sets the object's
 * registration name, code and capability flags. The table declares no child tables and no keys.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    [TableInstall(2)]
    public partial class AttachmentsTable : UDOManager
    {
        public AttachmentsTable(IUIDIConnection connection)
            :base(connection)
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();

            // The field list is built before the table object because the UDOTable constructor
            // takes it together with the keys, so the schema is fixed when the object is created.
            IUDOTable res = new UDOTable(fields, this.TableName, this.TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());

            res.RegisteredUDOName = this.TableName;
            res.RegisteredUDOCode = this.ObjectCode;
            // Only logging and deletion are switched on; find, archive, cancel, close, default
            // form and year transfer are all off.
            res.CanLog = BoYesNoEnum.tYES;
            res.CanFind = BoYesNoEnum.tNO;
            res.CanArchive = BoYesNoEnum.tNO;
            res.CanCancel = BoYesNoEnum.tNO;
            res.CanDelete = BoYesNoEnum.tYES;
            res.CanClose = BoYesNoEnum.tNO;
            res.CanCreateDefaultForm = BoYesNoEnum.tNO;
            res.CanYearTransfer = BoYesNoEnum.tNO;
            res.ArchiveTableName = "DORBEFEN_AMOT5";

            return res;
        }

        protected override void SetChildTables()
        {

        }
        /// <summary>
        /// Returns a fresh list holding the three fields in insertion order: Path, FileName,
        /// AttDate.
        /// </summary>
        List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fld_collection = new List<IUDOField>();

            UDOTableField field;

            field = new UDOTableField();
            field.SetName("Path");
            field.SetDescription("Path");
            // A memo field with the link subtype holds the attachment location with no edit-size
            // limit, unlike FileName, which is capped at 254 characters.
            field.SetType(BoFieldTypes.db_Memo);
            field.SetSubType(BoFldSubTypes.st_Link);
            fld_collection.Add(field);

            field = new UDOTableField();
            field.SetName("FileName");
            field.SetDescription("File Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(254);
            fld_collection.Add(field);

            field = new UDOTableField();
            field.SetName("AttDate");
            field.SetDescription("Attachment Date");
            field.SetType(BoFieldTypes.db_Date);
            fld_collection.Add(field);
            return fld_collection;
        }

        /// <summary>
        /// Returns a new empty list on each call, so no user-defined keys are declared for this
        /// table.
        /// </summary>
        List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
