/*
 * Defines a SAP Business One master-data user-defined object for resources: its header fields,
 * find columns, unique key, archive and log behaviour, authorization entry and the names of its
 * child tables. CreateUDOTable is the entry point. It gathers the field list, find columns and key
 * collection from the three private builders and passes them into a single UDOTable, then sets the
 * capability flags and authorization on that table. SetChildTables separately lists four child
 * table class names. The builders share no state and each returns a new list on every call, so
 * their order does not matter.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.Database.Tables.Resources
{
    [TableInstall(1)]
    public partial class ResourceTable : UDOManager
    {
        /// <summary>
        /// Holds no state of its own. The connection goes straight to the base constructor, and the
        /// table's shape comes only from the overrides below.
        /// </summary>
        public ResourceTable(CylaLia.Core.Connection.IUIDIConnection connection)
            : base(connection)
        {
        }


        /// <summary>
        /// Builds the complete UDO definition in one pass. The authorization list is built first,
        /// then the fields and find columns, and the key collection is built inline as a
        /// constructor argument. Flags, names and authorization are set on the returned table
        /// afterwards, so everything the caller receives is fully configured before the return.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // This list holds a single sub-authorization entry. It is only consumed by the
            // AuthorizationUDO built just before the return.
            List<DocumentAuthorizationInfo> authorizationSubInfos = new List<DocumentAuthorizationInfo>();
            // The sub-authorization is tied to this object through TableName and the ObjectCode
            // array, and uses the full/read/none permission choice. The literal codes and the
            // number 4 are passed through exactly as written.
            authorizationSubInfos.Add(new DocumentAuthorizationInfo(TableName, "Resources", "DORBEFEN_RTGS"
                , SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 4
                , new string[] {
                    ObjectCode
                })
            );
            List<IUDOField> fields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsCollection();
            // bott_MasterData gives the table the built-in Code and Name columns of a master-data
            // UDO. That is why the find list further down can refer to "Code" without any prefix.
            IUDOTable table = new UDOTable(fields, findColumns, TableName, TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterData, CreateKeysCollection());
            // The registered UDO name reuses TableName and the UDO code is ObjectCode. The same
            // two values feed the authorization entry, so changing either one changes how the
            // object and its authorization line up.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            // Logging keeps a change history for each record. CanFind lets users search with the
            // find columns built in CreateFindColumnsCollection.
            table.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanArchive = SAPbobsCOM.BoYesNoEnum.tYES;
            // Records can be closed and deleted but not canceled. Cancel is the only
            // document-style action turned off here.
            table.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanClose = SAPbobsCOM.BoYesNoEnum.tYES;
            // With this set to tNO, Business One does not generate a default form for the object.
            table.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            // With this set to tNO, records are not included in year-end transfer.
            table.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            // Archived records go to "DORBEFEN_ARSC". This setting only takes effect because
            // CanArchive is enabled above.
            table.ArchiveTableName = "DORBEFEN_ARSC";

            // The top-level authorization groups the sub-authorization built at the start of this
            // method. Without this assignment that list would be unused.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, authorizationSubInfos);
            return table;
        }

        /// <summary>
        /// Registers four child tables by class name. The entries are plain strings, so the
        /// compiler does not check them against real class names, and a typo or rename only shows
        /// up when the names are used.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new string[] {  "ResourcePropertiesTable"
                                                      , "ResourceAttachmentsTable"
                                                      , "ResourceLinkedToolsTable" 
           ,"ResourcePlanningInformationTable"
           });
        }

        /// <summary>
        /// Returns 57 header fields in a fixed order. Each field is created, named, described and
        /// typed, then optionally given a subtype, edit size or default, and finally added. Names
        /// are given without a prefix: Business One stores user fields with a "U_" prefix, which is
        /// why the find columns below use "U_RscCode" for the field named "RscCode" here.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fields = new List<IUDOField>();
            // RscCode holds up to 20 characters. It is also the only column in the unique key
            // built in CreateKeysCollection, so changing this name means changing that key too.
            IUDOField udoField1 = new UDOTableField();
            udoField1.SetName("RscCode");
            udoField1.SetDescription("Resource Code");
            udoField1.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField1.SetEditSize(20);
            fields.Add(udoField1);
            IUDOField udoField2 = new UDOTableField();
            udoField2.SetName("RscName");
            udoField2.SetDescription("Resource Name");
            udoField2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField2.SetEditSize(100);
            fields.Add(udoField2);
            IUDOField udoField3 = new UDOTableField();
            udoField3.SetName("RscGrpCode");
            udoField3.SetDescription("Resource Group Code");
            udoField3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField3.SetEditSize(20);
            fields.Add(udoField3);
            IUDOField udoField4 = new UDOTableField();
            // The four time fields (QueueTime, SetupTime, RunTime, StockTime) are floats with the
            // quantity subtype, so Business One formats them using the company's quantity decimal
            // places. None of them has a default.
            udoField4.SetName("QueueTime");
            udoField4.SetDescription("Queue Time");
            udoField4.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            udoField4.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(udoField4);

            IUDOField udoField5 = new UDOTableField();
            udoField5.SetName("SetupTime");
            udoField5.SetDescription("Setup Time");
            udoField5.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            udoField5.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(udoField5);

            IUDOField udoField6 = new UDOTableField();
            udoField6.SetName("RunTime");
            udoField6.SetDescription("Run Time");
            udoField6.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            udoField6.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(udoField6);

            IUDOField udoField7 = new UDOTableField();
            udoField7.SetName("StockTime");
            udoField7.SetDescription("Stock Time");
            udoField7.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            udoField7.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(udoField7);

            IUDOField udoField8 = new UDOTableField();
            // The rate fields (QueueRate, SetupRate, RunRate and, further down, StockRate) share
            // one shape: alpha, edit size 3, default "FM". The two-character default fits within
            // the three-character limit. Lowering the size below 2 would make the default too long
            // for the column.
            udoField8.SetName("QueueRate");
            udoField8.SetDescription("Queue Rate");
            udoField8.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField8.DefaultValue = "FM";
            udoField8.SetEditSize(3);
            fields.Add(udoField8);



            IUDOField udoField9 = new UDOTableField();
            udoField9.SetName("SetupRate");
            udoField9.SetDescription("Setup Rate");
            udoField9.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField9.DefaultValue = "FM";
            udoField9.SetEditSize(3);
            fields.Add(udoField9);

            IUDOField udoField10 = new UDOTableField();
            udoField10.SetName("RunRate");
            udoField10.SetDescription("Run Rate");
            udoField10.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField10.DefaultValue = "FM";
            udoField10.SetEditSize(3);
            fields.Add(udoField10);

            IUDOField udoField11 = new UDOTableField();
            // A one-character flag that defaults to "N". Any value longer than one character will
            // not fit the edit size of 1.
            udoField11.SetName("HasCycles");
            udoField11.SetDescription("Has Cycles");
            udoField11.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField11.DefaultValue = "N";
            udoField11.SetEditSize(1);

fields.Add(udoField11);

            IUDOField udoField12 = new UDOTableField();
            // CycleCap is a quantity float that defaults to "1". Defaults are always given as
            // strings, even for numeric columns.
            udoField12.SetName("CycleCap");
            udoField12.SetDescription("Resource capacity per Cycle");
            udoField12.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            udoField12.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            udoField12.DefaultValue = "1"; 
            fields.Add(udoField12);


            IUDOField udoField13 = new UDOTableField();
            // ResourceCount is numeric with edit size 10 and has no default. Unlike
            // AvailbleResources further down, new records get no value for it from this
            // definition.
            udoField13.SetName("ResourceCount");
            udoField13.SetDescription("Number Of Resources");
            udoField13.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            udoField13.SetEditSize(10);
            fields.Add(udoField13);

            IUDOField udoField14 = new UDOTableField();
            udoField14.SetName("StockRate");
            udoField14.SetDescription("Stock Rate");
            udoField14.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField14.DefaultValue = "FM";
            udoField14.SetEditSize(3);
            fields.Add(udoField14);

            IUDOField udoField15 = new UDOTableField();
            // This memo field has no edit size set, unlike the alpha fields around it.
            udoField15.SetName("Remarks");
            udoField15.SetDescription("Remarks");
            udoField15.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            fields.Add(udoField15);

            IUDOField udoField16 = new UDOTableField();
            // Resource type is a single character that defaults to "M". It is also offered as a
            // find column as U_RscType.
            udoField16.SetName("RscType");
            udoField16.SetDescription("Resource Type");
            udoField16.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField16.SetEditSize(1);
            udoField16.DefaultValue = "M";
            fields.Add(udoField16);

            IUDOField udoField17 = new UDOTableField();
            // The account, vendor and item code fields each allow up to 50 characters.
            udoField17.SetName("ResActCode");
            udoField17.SetDescription("Resource Account Code");
            udoField17.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField17.SetEditSize(50);
            fields.Add(udoField17);

            // From here on the variables are typed as the concrete UDOTableField rather than
            // IUDOField. They still go into the same IUDOField list, and each one is configured
            // the same way as before.
            UDOTableField udoField18 = new UDOTableField();
            udoField18.SetName("VendorCode");
            udoField18.SetDescription("Vendor Code");
            udoField18.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField18.SetEditSize(50);
            fields.Add(udoField18);

            UDOTableField udoField19 = new UDOTableField();
            udoField19.SetName("ItemCode");
            udoField19.SetDescription("Item Code");
            udoField19.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField19.SetEditSize(50);
            fields.Add(udoField19);

            UDOTableField udoField20 = new UDOTableField();
            udoField20.SetName("Project");
            udoField20.SetDescription("Project");
            udoField20.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField20.SetEditSize(20);
            fields.Add(udoField20);

            UDOTableField udoField21 = new UDOTableField();
            // OcrCode through OcrCode5 are five alpha cost-center fields of 20 characters each.
            // The first one has no numeric suffix in its name, while the other four do.
            udoField21.SetName("OcrCode");
            udoField21.SetDescription("Cost Center");
            udoField21.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField21.SetEditSize(20);
            fields.Add(udoField21);

            UDOTableField udoField22 = new UDOTableField();
            udoField22.SetName("OcrCode2");
            udoField22.SetDescription("Cost Center 2");
            udoField22.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField22.SetEditSize(20);
            fields.Add(udoField22);

            UDOTableField udoField23 = new UDOTableField();
            udoField23.SetName("OcrCode3");
            udoField23.SetDescription("Cost Center 3");
            udoField23.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField23.SetEditSize(20);
            fields.Add(udoField23);

            UDOTableField udoField24 = new UDOTableField();
            udoField24.SetName("OcrCode4");
            udoField24.SetDescription("Cost Center 4");
            udoField24.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField24.SetEditSize(20);
            fields.Add(udoField24);

            UDOTableField udoField25 = new UDOTableField();
            udoField25.SetName("OcrCode5");
            udoField25.SetDescription("Cost Center 5");
            udoField25.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField25.SetEditSize(20);
            fields.Add(udoField25);

            UDOTableField udoField26 = new UDOTableField();
            // Info1 to Info8 and Wrnng are memo fields. Each is also given an edit size of 20.
            udoField26.SetName("Info1");
            udoField26.SetDescription("Resource Planning Info 1");
            udoField26.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            udoField26.SetEditSize(20);
            fields.Add(udoField26);

            UDOTableField udoField27 = new UDOTableField();
            udoField27.SetName("Info2");
            udoField27.SetDescription("Resource Planning Info 2");
            udoField27.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            udoField27.SetEditSize(20);
            fields.Add(udoField27);

            UDOTableField udoField28 = new UDOTableField();
            udoField28.SetName("Info3");
            udoField28.SetDescription("Resource Planning Info 3");
            udoField28.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            udoField28.SetEditSize(20);
            fields.Add(udoField28);

            UDOTableField udoField29 = new UDOTableField();
            udoField29.SetName("Info4");
            udoField29.SetDescription("Resource Planning Info 4");
            udoField29.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            udoField29.SetEditSize(20);
            fields.Add(udoField29);

            UDOTableField udoField30 = new UDOTableField();
            udoField30.SetName("Info5");
            udoField30.SetDescription("Resource Planning Info 5");
            udoField30.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            udoField30.SetEditSize(20);
            fields.Add(udoField30);

            UDOTableField udoField31 = new UDOTableField();
            udoField31.SetName("Info6");
            udoField31.SetDescription("Resource Planning Info 6");
            udoField31.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            udoField31.SetEditSize(20);
            fields.Add(udoField31);

            UDOTableField udoField32 = new UDOTableField();
            udoField32.SetName("Info7");
            udoField32.SetDescription("Resource Planning Info 7");
            udoField32.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            udoField32.SetEditSize(20);
            fields.Add(udoField32);

            UDOTableField udoField33 = new UDOTableField();
            udoField33.SetName("Info8");
            udoField33.SetDescription("Resource Planning Info 8");
            udoField33.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            udoField33.SetEditSize(20);
            fields.Add(udoField33);

            UDOTableField udoField34 = new UDOTableField();
            udoField34.SetName("Wrnng");
            udoField34.SetDescription("Resource Planning Warning");
            udoField34.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            udoField34.SetEditSize(20);
            fields.Add(udoField34);



            UDOTableField udoField35 = new UDOTableField();
            // Issue warehouse and bin come first, and the receipt pair mirrors them at 337 and
            // 338. Warehouse codes hold up to 8 characters and bin numbers are numeric with edit
            // size 11.
            udoField35.SetName("WhsCode");
            udoField35.SetDescription("Warehouse");
            udoField35.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField35.SetEditSize(8);
            fields.Add(udoField35);

            UDOTableField udoField36 = new UDOTableField();
            udoField36.SetName("BinAbs");
            udoField36.SetDescription("Bin number");
            udoField36.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            udoField36.SetEditSize(11);
            fields.Add(udoField36);
            UDOTableField udoField37 = new UDOTableField();
            udoField37.SetName("RWhsCode");
            udoField37.SetDescription("Receipt Warehouse");
            udoField37.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField37.SetEditSize(8);
            fields.Add(udoField37);

            UDOTableField udoField38 = new UDOTableField();
            udoField38.SetName("RBinAbs");
            udoField38.SetDescription("Receipt Bin number");
            udoField38.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            udoField38.SetEditSize(11);
            fields.Add(udoField38);

            UDOTableField udoField39 = new UDOTableField();
            // LInfo1 to LInfo8 are eight alpha fields of 20 characters each, numbered to match
            // Info1 to Info8 above. Their descriptions contain a double space, which is kept
            // exactly as written.
            udoField39.SetName("LInfo1");
            udoField39.SetDescription("Info Label  1");
            udoField39.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField39.SetEditSize(20);
            fields.Add(udoField39);

            UDOTableField udoField40 = new UDOTableField();
            udoField40.SetName("LInfo2");
            udoField40.SetDescription("Info Label  2");
            udoField40.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField40.SetEditSize(20);
            fields.Add(udoField40);

            UDOTableField udoField41 = new UDOTableField();
            udoField41.SetName("LInfo3");
            udoField41.SetDescription("Info Label  3");
            udoField41.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField41.SetEditSize(20);
            fields.Add(udoField41);

            UDOTableField udoField42 = new UDOTableField();
            udoField42.SetName("LInfo4");
            udoField42.SetDescription("Info Label  4");
            udoField42.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField42.SetEditSize(20);
            fields.Add(udoField42);

            UDOTableField udoField43 = new UDOTableField();
            udoField43.SetName("LInfo5");
            udoField43.SetDescription("Info Label  5");
            udoField43.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField43.SetEditSize(20);
            fields.Add(udoField43);

            UDOTableField udoField44 = new UDOTableField();
            udoField44.SetName("LInfo6");
            udoField44.SetDescription("Info Label  6");
            udoField44.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField44.SetEditSize(20);
            fields.Add(udoField44);

            UDOTableField udoField45 = new UDOTableField();
            udoField45.SetName("LInfo7");
            udoField45.SetDescription("Info Label  7");
            udoField45.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField45.SetEditSize(20);
            fields.Add(udoField45);

            UDOTableField udoField46 = new UDOTableField();
            udoField46.SetName("LInfo8");
            udoField46.SetDescription("Info Label  8");
            udoField46.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField46.SetEditSize(20);
            fields.Add(udoField46);


            UDOTableField udoField47 = new UDOTableField();
            // GSort is a memo field given an edit size of 1.
            udoField47.SetName("GSort");
            udoField47.SetDescription("GSort");
            udoField47.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            udoField47.SetEditSize(1);
            fields.Add(udoField47);

            UDOTableField udoField48 = new UDOTableField();
            // Activity, Infinite and IssueMthd are single-character flags with defaults "A", "N"
            // and "M". Each default exactly fills the one-character edit size.
            udoField48.SetName("Activity");
            udoField48.SetDescription("Activity");
            udoField48.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField48.SetEditSize(1);
            udoField48.DefaultValue = "A";
            fields.Add(udoField48);

            UDOTableField udoField49 = new UDOTableField();
            udoField49.SetName("Infinite");
            udoField49.SetDescription("Infinite");
            udoField49.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField49.SetEditSize(1);
            udoField49.DefaultValue = "N";
            fields.Add(udoField49);

            UDOTableField udoField50 = new UDOTableField();
            // IssueMthd is the last header field that also appears in the find list, as
            // U_IssueMthd.
            udoField50.SetName("IssueMthd");
            udoField50.SetDescription("Issue Method");
            udoField50.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField50.SetEditSize(1);
            udoField50.DefaultValue = "M";
            fields.Add(udoField50);


            UDOTableField udoField51 = new UDOTableField();
            // The warning group holds a table name of up to 32 characters, a field name of up to
            // 20, a memo SQL variable and a memo SQL query. It also has a one-character enable
            // flag which, unlike the other flags in this method, has no default.
            udoField51.SetName("WarningTable");
            udoField51.SetDescription("Warning Table");
            udoField51.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField51.SetEditSize(32);
            fields.Add(udoField51);

            UDOTableField udoField52 = new UDOTableField();
            udoField52.SetName("WarningField");
            udoField52.SetDescription("WarningField");
            udoField52.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField52.SetEditSize(20);
            fields.Add(udoField52);

            UDOTableField udoField53 = new UDOTableField();
            udoField53.SetName("WarningSqlVariable");
            udoField53.SetDescription("Warning SQL Variable");
            udoField53.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            fields.Add(udoField53);

            UDOTableField udoField54 = new UDOTableField();
            udoField54.SetName("IsWarnSqlEnabled");
            udoField54.SetDescription("Is Warning SQL Query Enabled?");
            udoField54.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            udoField54.SetEditSize(1);
            fields.Add(udoField54);

            UDOTableField udoField55 = new UDOTableField();
            udoField55.SetName("WarningSqlQuery");
            udoField55.SetDescription("Warning SQL Query");
            udoField55.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            fields.Add(udoField55);

            UDOTableField udoField56 = new UDOTableField();
            // Only the image subtype is set on this field. No SetType call is made for it.
            udoField56.SetName("ResourceImage");
            udoField56.SetDescription("Resource Image");
            udoField56.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Image);
            fields.Add(udoField56);

            UDOTableField udoField57 = new UDOTableField();
            // The field name is used exactly as spelled. Renaming it would create a different
            // column rather than correct the existing one. It is numeric, up to 5 digits, and
            // defaults to "1".
            udoField57.SetName("AvailbleResources");
            udoField57.SetDescription("AvailbleResources");
            udoField57.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            udoField57.SetEditSize(5);
            udoField57.DefaultValue = "1";
            fields.Add(udoField57);


            // The list order follows the order of the Add calls above, so inserting a field shifts
            // every later position in the list.
            return fields;
        }

        /// <summary>
        /// Returns 13 find columns. The first is the built-in "Code" column and the other twelve
        /// are user fields referenced with the "U_" prefix. Each column pairs the database alias
        /// with the caption shown in the find list.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();
            IUDOFindColumn findColumn1 = new UDOFindColumn();
            // "Code" has no prefix because it is the master-data table's own key column, not a
            // field defined in CreateFieldsForHeaderTable.
            findColumn1.SetColumnAlias("Code");
            findColumn1.SetColumnDescription("Code");
            findColumns.Add(findColumn1);
            IUDOFindColumn udoFindColumn2 = new UDOFindColumn();
            // Each alias must match a field defined above plus the "U_" prefix, for example
            // RscCode becomes U_RscCode. An alias with no matching field has nothing to search.
            udoFindColumn2.SetColumnAlias("U_RscCode");
            udoFindColumn2.SetColumnDescription("Resource Code");
            findColumns.Add(udoFindColumn2);
            IUDOFindColumn findColumn3 = new UDOFindColumn();
            findColumn3.SetColumnAlias("U_RscName");
            findColumn3.SetColumnDescription("Resource Name");
            findColumns.Add(findColumn3);
            IUDOFindColumn udoFindColumn4 = new UDOFindColumn();
            udoFindColumn4.SetColumnAlias("U_QueueTime");
            udoFindColumn4.SetColumnDescription("Queue Time");
            findColumns.Add(udoFindColumn4);

            IUDOFindColumn udofindColumn5 = new UDOFindColumn();
            udofindColumn5.SetColumnAlias("U_SetupTime");
            udofindColumn5.SetColumnDescription("Setup Time");
            findColumns.Add(udofindColumn5);

            IUDOFindColumn udofindColumn6 = new UDOFindColumn();
            udofindColumn6.SetColumnAlias("U_RunTime");
            udofindColumn6.SetColumnDescription("Run Time");
            findColumns.Add(udofindColumn6);

            IUDOFindColumn udofindColumn7 = new UDOFindColumn();
            udofindColumn7.SetColumnAlias("U_StockTime");
            udofindColumn7.SetColumnDescription("Stock Time");
            findColumns.Add(udofindColumn7);

            IUDOFindColumn findColumn8 = new UDOFindColumn();
            findColumn8.SetColumnAlias("U_QueueRate");
            findColumn8.SetColumnDescription("Queue Rate");
            findColumns.Add(findColumn8);

            IUDOFindColumn findColumn9 = new UDOFindColumn();
            findColumn9.SetColumnAlias("U_SetupRate");
            findColumn9.SetColumnDescription("Setup Rate");
            findColumns.Add(findColumn9);
            IUDOFindColumn findColumn10 = new UDOFindColumn();
            findColumn10.SetColumnAlias("U_RunRate");
            findColumn10.SetColumnDescription("Run Rate");
            findColumns.Add(findColumn10);

            IUDOFindColumn udofindColumn11 = new UDOFindColumn();
            udofindColumn11.SetColumnAlias("U_StockRate");
            udofindColumn11.SetColumnDescription("Stock Rate");
            findColumns.Add(udofindColumn11);

            IUDOFindColumn udofindColumn12 = new UDOFindColumn();
            udofindColumn12.SetColumnAlias("U_RscType");
            udofindColumn12.SetColumnDescription("Resource Type");
            findColumns.Add(udofindColumn12);

            IUDOFindColumn udofindColumn13 = new UDOFindColumn();
            udofindColumn13.SetColumnAlias("U_IssueMthd");
            udofindColumn13.SetColumnDescription("Issue Method");
            findColumns.Add(udofindColumn13);
            return findColumns;
        }

        /// <summary>
        /// Returns one key. It makes RscCode unique across all resource records in TableName.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> tableKeys = new List<IUDOTableKey>();
            // The key is named "Index". It refers to the column by the same bare name given to
            // SetName for udoField1, with no "U_" prefix, and the array holds exactly that one
            // column.
            UDOTableKey tableKey1 = new UDOTableKey("Index", TableName, new string[1]
            {
        "RscCode"
            });
            // Because the key is unique, once a record with RscCode "R-01" exists, adding a second
            // record with "R-01" is rejected. An update that changes a record's RscCode to a value
            // already in use is rejected the same way.
            tableKey1.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            tableKeys.Add(tableKey1);
            return tableKeys;
        }
    }
}
