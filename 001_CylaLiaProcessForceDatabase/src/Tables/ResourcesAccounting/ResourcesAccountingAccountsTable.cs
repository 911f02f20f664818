/*
 * Builds the definition of the lines table for the resource accounting object and hands it to the
 * UDO setup layer. CreateUDOTable takes the 28 user fields from CreateFieldsForTable, wraps them
 * in a UDOTable of the master data lines type, and then sets the object flags and the archive
 * table. The header class ResourcesAccountingTable names this class in its child table list, so
 * these lines hold all the account columns of a resource accounting record. SetChildTables adds
 * nothing. The constructor only passes the connection to the UDOManager base.
 */
using SAPbobsCOM;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ResourcesAccounting
{
    [TableInstall]
    public class ResourcesAccountingAccountsTable:UDOManager
    {

        /// <summary>
        /// Passes the connection straight to UDOManager; the class keeps no state of its own.
        /// </summary>
        public ResourcesAccountingAccountsTable(IUIDIConnection connection): base(connection) {}

        /// <summary>
        /// Builds the definition in one pass: the fields come first, then a UDOTable of the lines
        /// type, then each Can flag is set to yes or no in turn.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();


            // The table name and object code are written out as "DORBEFEN_RAC1" rather than taken
            // from the base class, so they must stay in step with the lines table that the
            // "DORBEFEN_ORAC" header expects.
            IUDOTable udoTable = new UDOTable(fields, "DORBEFEN_RAC1", TableDescription, BoUTBTableType.bott_MasterDataLines);
            // The table name, RegisteredUDOName and RegisteredUDOCode all carry the same literal,
            // so a change to one means changing all three.
            udoTable.RegisteredUDOName = "DORBEFEN_RAC1";
            udoTable.RegisteredUDOCode = "DORBEFEN_RAC1";
            udoTable.CanLog = BoYesNoEnum.tYES;
            // Find is off for these lines and no find columns are built here, while the header
            // turns find on and defines its own find columns.
            udoTable.CanFind = BoYesNoEnum.tNO;
            // Archiving is on, as it is on the header, so lines and header each get their own
            // archive table.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            // No default form is generated for the lines, which matches the header setting.
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Archived lines go to "DORBEFEN_ARAC1", paired with the header's "DORBEFEN_ARAC".
            udoTable.ArchiveTableName = "DORBEFEN_ARAC1";
            return udoTable;
        }

        /// <summary>
        /// Left empty because this lines table has no children; the header lists this class as its
        /// child instead.
        /// </summary>
        protected override void SetChildTables()
        {
            
        }

        /// <summary>
        /// Returns 28 fields in a fixed order. Title (20 characters) comes first, then 27 account
        /// columns of 100 characters each. The accounts follow the four stages Queue, Setup, Run
        /// and Stock. First come each stage's time account with its fixed and variable overhead
        /// accounts (4 × 3 = 12). Then come each stage's time variance account with its fixed and
        /// variable overhead variance accounts (another 12). Last come three WIP and offset
        /// accounts, giving 1 + 12 + 12 + 3 = 28.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // Each field is a new UDOTableField assigned to the same variable. The list keeps a
            // reference to every object, so setting values on the previous object instead of
            // creating a new one would change the entry already added and put it in the list
            // twice.
            IUDOField field = new UDOTableField();
            field.SetName("Title");
            field.SetDescription("Title");
            // db_Alpha is an alphanumeric column, and SetEditSize gives its maximum length: 20 for
            // Title and 100 for each account column.
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);
       
            field = new UDOTableField();
            // SetName takes the short column name, and every name here is 10 characters or fewer
            // (QueueTFOVA, SetupTFOVA, StockTFOVA, WipOffPlAc and ResOffPlAc are exactly 10). The
            // readable label goes in the description.
            field.SetName("QueueTA");
            field.SetDescription("Queue Time Account");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("QueueTFOA");
            // Descriptions are abbreviated, and the longest, such as "Queue T. Variable Over.
            // Acct.", is 29 characters, so new labels should be kept as short.
            field.SetDescription("Queue T. Fixed Over. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("QueueTVOA");
            field.SetDescription("Queue T. Variable Over. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("SetupTA");
            field.SetDescription("Setup Time Account");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("SetupTFOA");
            field.SetDescription("Setup T. Fixed Over. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("SetupTVOA");
            field.SetDescription("Setup T. Variable Over. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("RunTA");
            field.SetDescription("Run Time Account");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("RunTFOA");
            field.SetDescription("Run T. Fixed Over. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("RunTVOA");
            field.SetDescription("Run T. Variable Over. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("StockTA");
            field.SetDescription("Stock Time Account");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("StockTFOA");
            field.SetDescription("Stock T. Fixed Over. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("StockTVOA");
            field.SetDescription("Stock T. Variable Over. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            // The second group of twelve holds the variance accounts. They use the same Queue,
            // Setup, Run, Stock order and the same time, fixed overhead, variable overhead
            // pattern, with the suffixes VA, FOVA and VOVA in place of TA, TFOA and TVOA.
            field.SetName("QueueTVA");
            field.SetDescription("Queue Time Variance Account");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("QueueTFOVA");
            field.SetDescription("Queue T. F. Over. Var. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("QueueTVOVA");
            field.SetDescription("Queue T. V. Over. Var. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("SetupTVA");
            field.SetDescription("Setup Time Variance Account");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("SetupTFOVA");
            field.SetDescription("Setup T. F. Over. Var. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("SetupTVOVA");
            field.SetDescription("Setup T. V. Over. Var. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("RunTVA");
            field.SetDescription("Run Time Variance Account");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("RunTFOVA");
            field.SetDescription("Run T. F. Over. Var. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("RunTVOVA");
            field.SetDescription("Run T. V. Over. Var. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("StockTVA");
            field.SetDescription("Stock Time Variance Account");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("StockTFOVA");
            field.SetDescription("Stock T. F. Over. Var. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("StockTVOVA");
            field.SetDescription("Stock T. V. Over. Var. Acct.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            // The last three fields belong to no single stage: one WIP account and two P&L offset
            // accounts, one for WIP and one for resources.
            field.SetName("WIP");
            field.SetDescription("WIPAccount");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("WipOffPlAc");
            field.SetDescription("WIP Offset P&L Account");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);
       
            field = new UDOTableField();
            field.SetName("ResOffPlAc");
            field.SetDescription("Resource Offset P&L Account");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);

            // The list is returned without any check for duplicate names, and each name above
            // appears only once.
            return fields;
        }
    }
}
