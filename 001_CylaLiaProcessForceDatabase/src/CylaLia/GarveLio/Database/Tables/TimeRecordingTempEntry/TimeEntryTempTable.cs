/*
 * Declares the schema of a master-data header table with fourteen user fields for a base document,
 * date, resource, operation, employee, labour code, status, parent code and a remark.
 * CreateUDOTable feeds it the field list, a find column on Code and an empty key list. Most object
 * capabilities are turned off, leaving only find and log on, and numbering series are not managed.
 * SetChildTables names two child tables, so rows here act as headers for their lines.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;


namespace CylaLia.GarveLio.Database.Tables.TimeRecordingTempEntry
{


    [TableInstall]
    public partial class TimeEntryTempTable : UDOManager
    {
        public TimeEntryTempTable(IUIDIConnection connection) : base(connection)
        {
        }

        #region base methods
        protected override IUDOTable CreateUDOTable()
        {

            var childrenFields = new List<DocumentLayoutInfo>();

            var fields = CreateFieldsForHeaderTable();

            // Search is offered only by the system Code column.
            var columns = CreateFindColumnsList();
            var permisions = new List<DocumentAuthorizationInfo>();


            //Creating table object
            IUDOTable table = new UDOTable(fields, columns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, CreateKeys());

            // Name and code come from the OBJECT_NAME and OBJECT_CODE constants, not from the
            // header table constants used for the table itself.
            table.RegisteredUDOName = OBJECT_NAME;
            table.RegisteredUDOCode = OBJECT_CODE;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tNO;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // With ManageSeries off, the Code value for each record must be supplied rather than
            // drawn from a numbering series.
            table.ManageSeries = BoYesNoEnum.tNO;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;

            return table;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var collection = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();
            // Code is a built-in column of master-data tables, so its alias has no "U_" prefix,
            // unlike user fields.
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            collection.Add(column);
            return collection;
        }

        /// <summary>
        /// An empty list, not null, is returned, so the UDOTable constructor still receives a
        /// collection.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            var collection = new List<IUDOTableKey>();
            //No Keys for this table
            return collection;
        }


        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var collection = new List<IUDOField>();


            // Each field uses a throwaway single-letter variable. Only the name, type and size
            // passed to the setters matter.
            IUDOField c = new UDOTableField();
            c.SetName("BaseEntry");
            c.SetDescription("BaseEntry");
            c.SetType(BoFieldTypes.db_Numeric);
            c.SetEditSize(10);
            collection.Add(c);

            IUDOField d = new UDOTableField();
            d.SetName("BaseNum");
            d.SetDescription("BaseNum");
            d.SetType(BoFieldTypes.db_Numeric);
            d.SetEditSize(10);
            collection.Add(d);

            IUDOField e = new UDOTableField();
            e.SetName("DocDate");
            e.SetDescription("Document Date");
            e.SetType(BoFieldTypes.db_Date);
            // A date field is given edit size 10 here, whereas the other date fields leave it
            // unset.
            e.SetEditSize(10);
            collection.Add(e);

            IUDOField f = new UDOTableField();
            f.SetName("RscCode");
            f.SetDescription("ResoureCode");
            f.SetType(BoFieldTypes.db_Alpha);
            f.SetEditSize(30);
            collection.Add(f);

            IUDOField g = new UDOTableField();
            g.SetName("RscName");
            g.SetDescription("RscName");
            g.SetType(BoFieldTypes.db_Alpha);
            g.SetEditSize(100);
            collection.Add(g);

            IUDOField h = new UDOTableField();
            h.SetName("RscLine");
            h.SetDescription("RscLine");
            h.SetType(BoFieldTypes.db_Numeric);
            h.SetEditSize(11);
            collection.Add(h);

            // Status holds a single character and, unlike Type in TaskQuantityRegistration, has no
            // default value.
            IUDOField i = new UDOTableField();
            i.SetName("Status");
            i.SetDescription("Status");
            i.SetType(BoFieldTypes.db_Alpha);
            i.SetEditSize(1);
            collection.Add(i);

            IUDOField j = new UDOTableField();
            j.SetName("OprCode");
            j.SetDescription("OprCode");
            j.SetType(BoFieldTypes.db_Alpha);
            j.SetEditSize(30);
            collection.Add(j);

            IUDOField k = new UDOTableField();
            k.SetName("OprName");
            k.SetDescription("OprName");
            k.SetType(BoFieldTypes.db_Alpha);
            k.SetEditSize(100);
            collection.Add(k);

            IUDOField l = new UDOTableField();
            l.SetName("OprSequence");
            l.SetDescription("OprSequence");
            l.SetType(BoFieldTypes.db_Numeric);
            l.SetEditSize(11);
            collection.Add(l);

            IUDOField m = new UDOTableField();
            m.SetName("EmplID");
            m.SetDescription("EmplID");
            m.SetType(BoFieldTypes.db_Numeric);
            m.SetEditSize(11);
            collection.Add(m);

            IUDOField n = new UDOTableField();
            n.SetName("Remark");
            n.SetDescription("Remark");
            // Remark is a memo with no edit size, so its length is not capped like the alpha
            // fields.
            n.SetType(BoFieldTypes.db_Memo);
            collection.Add(n);

            IUDOField o = new UDOTableField();
            o.SetName("ParentCode");
            o.SetDescription("ParentCode");
            o.SetType(BoFieldTypes.db_Alpha);
            o.SetEditSize(50);
            collection.Add(o);

            IUDOField p = new UDOTableField();
            p.SetName("LabourCode");
            p.SetDescription("LabourCode");
            p.SetType(BoFieldTypes.db_Alpha);
            p.SetEditSize(20);
            collection.Add(p);

            return collection;
        }

        protected override void SetChildTables()
        {
            // The child tables are named as plain strings and appended to the inherited list. The
            // compiler never checks these names against any type.
            ChildTablesClasses.AddRange(new string[] {
         "TimeEntryLogTable",
         "TimeEntryMaterialsTable"
        });
        }
        #endregion
    }
}
