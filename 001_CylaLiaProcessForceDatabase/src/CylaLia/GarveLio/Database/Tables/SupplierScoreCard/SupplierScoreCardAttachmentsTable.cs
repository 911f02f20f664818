/*
 * Declares the schema of a master-data lines table registered as DORBEFEN_SSC1, with fields for a
 * full path link, a path, a file name and a date. CreateUDOTable builds the field list through
 * DefineChildFields and wraps it in a UDOTable with logging and archiving switched on.
 * SetChildTables adds nothing, so this table declares no children of its own.
 */
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.GarveLio.Database.Tables.SupplierScoreCard
{
    [global::CylaLia.Core.DI.Setup.Attributes.TableInstall]
    public class SupplierScoreCardAttachmentsTable : UDOManager
    {
        public SupplierScoreCardAttachmentsTable(IUIDIConnection connection)
            : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {

            List<IUDOField> childFields = DefineChildFields();

            // The same literal serves as table name, registered UDO name and registered code. The
            // description and archive table name come from inherited members instead.
            IUDOTable table = new UDOTable(childFields, "DORBEFEN_SSC1", TableDescription, BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOName = "DORBEFEN_SSC1";
            table.RegisteredUDOCode = "DORBEFEN_SSC1";
            table.ArchiveTableName = ArchiveTableName;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tYES;
            return table;
        }

        protected override void SetChildTables()
        {
        }

    
        private List<IUDOField> DefineChildFields()
        {
            var collection = new List<IUDOField>();

            // A memo field takes no edit size, and the link subtype shows the value as a clickable
            // link.
            IUDOField fullPath = new UDOTableField();
            fullPath.SetName("FullPath");
            fullPath.SetDescription("Full Path");
            fullPath.SetType(BoFieldTypes.db_Memo);
            fullPath.SetSubType(BoFldSubTypes.st_Link);
            collection.Add(fullPath);

            IUDOField path = new UDOTableField();
            path.SetName("Path");
            path.SetDescription("Path");
            path.SetType(BoFieldTypes.db_Alpha);
            path.SetEditSize(250);
            collection.Add(path);
            IUDOField fileName = new UDOTableField();

            fileName.SetName("FileName");
            fileName.SetDescription("File Name");
            fileName.SetType(BoFieldTypes.db_Alpha);
            // File names get 254 characters, four more than Path.
            fileName.SetEditSize(254);
            collection.Add(fileName);

            IUDOField attDate = new UDOTableField();
            attDate.SetName("AttDate");
            attDate.SetDescription("Attachment Date");
            attDate.SetType(BoFieldTypes.db_Date);
            collection.Add(attDate);

            return collection;
        }
    }
}
