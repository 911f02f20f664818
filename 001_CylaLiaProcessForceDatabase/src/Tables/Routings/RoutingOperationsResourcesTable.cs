/*
 * Defines the schema and object settings for a master-data-lines user table where each row links
 * one resource to one operation of one routing. CreateUDOTable gets the field list from
 * CreateFieldsForTable and the single unique index from CreateKeysCollection. It passes both to a
 * UDOTable along with TableName and TableDescription, then sets the registration and capability
 * flags on the result. Rows are identified by routing code, routing-operation number and a
 * per-resource number. That key repeats the two key columns of RoutingOperationsTable and adds one
 * more.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Routings
{
    [TableInstall]
    public partial class RoutingOperationsResourcesTable : UDOManager
    {
        /// <summary>
        /// Passes the connection straight to UDOManager; nothing about the table is built until
        /// CreateUDOTable runs.
        /// </summary>
        public RoutingOperationsResourcesTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds everything in one pass: fields first, then the table object of type
        /// bott_MasterDataLines with its keys, then the flags. Logging, archiving, deleting and
        /// closing are switched on, while find, cancel, default form and year transfer are switched
        /// off.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();

            IUDOTable table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines,
                CreateKeysCollection());

            // The object is registered under TableName itself, so the object and its table share
            // one identifier, and ObjectCode supplies the separate object code.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archived rows are written to this separately named table rather than to TableName.
            table.ArchiveTableName = "DORBEFEN_ARTG3";

            return table;
        }

  


        /// <summary>
        /// Left empty, so this object gets no child tables attached here.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds a new list on each call, with fields in the order they are added below. Alpha
        /// fields get a maximum length from SetEditSize and numeric fields a width of 10. Float
        /// fields get the Quantity subtype so they can hold fractional amounts such as 1.5.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var udoFields = new List<IUDOField>();

            // RtgCode, RtgOprCode and RtgOprRscCode are the three columns of the unique index in
            // CreateKeysCollection. Their names here must match those strings exactly, or the key
            // refers to columns that do not exist.
            UDOTableField rtgCode = new UDOTableField();
            rtgCode.SetName("RtgCode");
            rtgCode.SetDescription("Routing Code");
            rtgCode.SetType(BoFieldTypes.db_Alpha);
            rtgCode.SetEditSize(20);
            udoFields.Add(rtgCode);

            UDOTableField rtgOprCode = new UDOTableField();
            rtgOprCode.SetName("RtgOprCode");
            rtgOprCode.SetDescription("Routing-Operation Code");
            rtgOprCode.SetType(BoFieldTypes.db_Numeric);
            rtgOprCode.SetEditSize(10);
            udoFields.Add(rtgOprCode);

            UDOTableField rtgOprRscCode = new UDOTableField();
            rtgOprRscCode.SetName("RtgOprRscCode");
            rtgOprRscCode.SetDescription("Routing-Operation-Res. Code");
            rtgOprRscCode.SetType(BoFieldTypes.db_Numeric);
            rtgOprRscCode.SetEditSize(10);
            udoFields.Add(rtgOprRscCode);

            UDOTableField rscCode = new UDOTableField();
            rscCode.SetName("RscCode");
            rscCode.SetDescription("Resource Code");
            rscCode.SetType(BoFieldTypes.db_Alpha);
            rscCode.SetEditSize(20);
            udoFields.Add(rscCode);

            // One-character field, so any value longer than a single character cannot be stored.
            UDOTableField isDefault = new UDOTableField();
            isDefault.SetName("IsDefault");
            isDefault.SetDescription("Default");
            isDefault.SetType(BoFieldTypes.db_Alpha);
            isDefault.SetEditSize(1);
            udoFields.Add(isDefault);

            // QueueTime, SetupTime, RunTime and StockTime share the same float Quantity
            // definition, so a change to one usually needs the same change to all four.
            UDOTableField queueTime = new UDOTableField();
            queueTime.SetName("QueueTime");
            queueTime.SetDescription("Queue Time");
            queueTime.SetType(BoFieldTypes.db_Float);
            queueTime.SetSubType(BoFldSubTypes.st_Quantity);
            udoFields.Add(queueTime);

            UDOTableField setupTime = new UDOTableField();
            setupTime.SetName("SetupTime");
            setupTime.SetDescription("Setup Time");
            setupTime.SetType(BoFieldTypes.db_Float);
            setupTime.SetSubType(BoFldSubTypes.st_Quantity);
            udoFields.Add(setupTime);

            UDOTableField runTime = new UDOTableField();
            runTime.SetName("RunTime");
            runTime.SetDescription("Run Time");
            runTime.SetType(BoFieldTypes.db_Float);
            runTime.SetSubType(BoFldSubTypes.st_Quantity);
            udoFields.Add(runTime);

            UDOTableField stockTime = new UDOTableField();
            stockTime.SetName("StockTime");
            stockTime.SetDescription("Stock Time");
            stockTime.SetType(BoFieldTypes.db_Float);
            stockTime.SetSubType(BoFldSubTypes.st_Quantity);
            udoFields.Add(stockTime);

            // The four rate fields each hold at most three characters, unlike the float time
            // fields they sit next to.
            UDOTableField queueRate = new UDOTableField();
            queueRate.SetName("QueueRate");
            queueRate.SetDescription("Queue Rate");
            queueRate.SetType(BoFieldTypes.db_Alpha);
            queueRate.SetEditSize(3);
            udoFields.Add(queueRate);

            UDOTableField setupRate = new UDOTableField();
            setupRate.SetName("SetupRate");
            setupRate.SetDescription("Setup Rate");
            setupRate.SetType(BoFieldTypes.db_Alpha);
            setupRate.SetEditSize(3);
            udoFields.Add(setupRate);

            UDOTableField runRate = new UDOTableField();
            runRate.SetName("RunRate");
            runRate.SetDescription("Run Rate");
            runRate.SetType(BoFieldTypes.db_Alpha);
            runRate.SetEditSize(3);
            udoFields.Add(runRate);

            UDOTableField stockRate = new UDOTableField();
            stockRate.SetName("StockRate");
            stockRate.SetDescription("Stock Rate");
            stockRate.SetType(BoFieldTypes.db_Alpha);
            stockRate.SetEditSize(3);
            udoFields.Add(stockRate);

            UDOTableField hasCycles = new UDOTableField();
            hasCycles.SetName("HasCycles");
            hasCycles.SetDescription("Has Cycles");
            hasCycles.SetType(BoFieldTypes.db_Alpha);
            hasCycles.SetEditSize(1);
            udoFields.Add(hasCycles);

            // Defaults to "1", so a row added without a capacity value stores 1 rather than an
            // empty value.
            UDOTableField cycleCap = new UDOTableField();
            cycleCap.SetName("CycleCap");
            cycleCap.SetDescription("Resource capacity per Cycle");
            cycleCap.SetType(BoFieldTypes.db_Float);
            cycleCap.SetSubType(BoFldSubTypes.st_Quantity);
            cycleCap.DefaultValue = "1";
            udoFields.Add(cycleCap);

            // db_Memo is given no edit size, so remarks are not capped at 20 characters the way
            // the alpha codes are.
            UDOTableField remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            udoFields.Add(remarks);

            UDOTableField machineCode = new UDOTableField();
            machineCode.SetName("MachineCode");
            machineCode.SetDescription("Machine Code");
            machineCode.SetType(BoFieldTypes.db_Alpha);
            machineCode.SetEditSize(20);
            udoFields.Add(machineCode);

            // RscType and IssueType both hold one character and both default to "M" when no value
            // is supplied.
            UDOTableField rscType = new UDOTableField();
            rscType.SetName("RscType");
            rscType.SetDescription("ResourceType");
            rscType.SetType(BoFieldTypes.db_Alpha);
            rscType.SetEditSize(1);
            rscType.DefaultValue = "M";
            udoFields.Add(rscType);

            UDOTableField issueType = new UDOTableField();
            issueType.SetName("IssueType");
            issueType.SetDescription("Issue Type");
            issueType.SetType(BoFieldTypes.db_Alpha);
            issueType.SetEditSize(1);
            issueType.DefaultValue = "M";
            udoFields.Add(issueType);

            UDOTableField project = new UDOTableField();
            project.SetName("Project");
            project.SetDescription("Project");
            project.SetType(BoFieldTypes.db_Alpha);
            project.SetEditSize(20);
            udoFields.Add(project);

            // Five cost-center fields follow, each alpha with 20 characters; only the first one,
            // OcrCode, has no number suffix.
            UDOTableField ocrCode1 = new UDOTableField();
			ocrCode1.SetName("OcrCode");
			ocrCode1.SetDescription("Cost Center");
			ocrCode1.SetType(BoFieldTypes.db_Alpha);
			ocrCode1.SetEditSize(20);
			udoFields.Add(ocrCode1);

			UDOTableField ocrCode2 = new UDOTableField();
			ocrCode2.SetName("OcrCode2");
			ocrCode2.SetDescription("Cost Center 2");
			ocrCode2.SetType(BoFieldTypes.db_Alpha);
			ocrCode2.SetEditSize(20);
			udoFields.Add(ocrCode2);

			UDOTableField ocrCode3 = new UDOTableField();
			ocrCode3.SetName("OcrCode3");
			ocrCode3.SetDescription("Cost Center 3");
			ocrCode3.SetType(BoFieldTypes.db_Alpha);
			ocrCode3.SetEditSize(20);
			udoFields.Add(ocrCode3);

			UDOTableField ocrCode4 = new UDOTableField();
			ocrCode4.SetName("OcrCode4");
			ocrCode4.SetDescription("Cost Center 4");
			ocrCode4.SetType(BoFieldTypes.db_Alpha);
			ocrCode4.SetEditSize(20);
			udoFields.Add(ocrCode4);

			UDOTableField ocrCode5 = new UDOTableField();
			ocrCode5.SetName("OcrCode5");
			ocrCode5.SetDescription("Cost Center 5");
			ocrCode5.SetType(BoFieldTypes.db_Alpha);
			ocrCode5.SetEditSize(20);
			udoFields.Add(ocrCode5);

			return udoFields;
        }

        /// <summary>
        /// Returns one index named "Index" over RtgCode, RtgOprCode and RtgOprRscCode, with Unique
        /// set. For example, rows (R1, 10, 1) and (R1, 10, 2) can both exist, but a second (R1, 10,
        /// 1) is rejected. None of the other fields take part in the key.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>
            {
                new UDOTableKey("Index", TableName, new[] { "RtgCode", "RtgOprCode", "RtgOprRscCode" })
                {
                    Unique = BoYesNoEnum.tYES
                }
            };
            return keys;
        }
    }
}
