/*
 * Builds the install-time description of a master-data user-defined object for test protocols: its
 * header fields, search columns, unique key, capability flags, authorization tree and the list of
 * its child tables. CreateUDOTable is the hub: it calls the three private builders, passes their
 * lists into one UDOTable along with the TableName and TableDescription members, then sets
 * registration names, flags and permissions on the result. SetChildTables works apart from it and
 * only appends class names as plain strings to the ChildTablesClasses list. Field names in
 * DefineHeaderFields, aliases in DefineFindColumns and the key column in DefineKeys must agree
 * with one another.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    [TableInstall]
    public partial class TestProtocolTable : UDOManager
    {
        /// <summary>
        /// Passes the connection straight to UDOManager; this class keeps no state of its own.
        /// </summary>
        public TestProtocolTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Each call builds new field, find-column and key lists, so the returned table shares no
        /// list with an earlier call.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // One permission entry for this object, placed under the "CT_ProcessForce" node set up
            // below; its key "DORBEFEN_QCONTR" differs from ObjectCode, so renaming either one does
            // not rename the other.
            var infos = new List<DocumentAuthorizationInfo>
                            {
                                new DocumentAuthorizationInfo(
                                    TableName,
                                    "Test Protocols",
                                    "DORBEFEN_QCONTR",
                                    BoUPTOptions.bou_FullReadNone,
                                    2,
                                    ObjectCode)
                            };

            // The arguments go in a fixed order: header fields, find columns, table name,
            // description, table type, keys. bott_MasterData makes each row a standalone record
            // with its own Code, which is why the find columns can start with "Code".
            IUDOTable result = new UDOTable(DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription,
                BoUTBTableType.bott_MasterData,
                                            DefineKeys());

            // The object is registered under the same name as its table, so TableName serves both
            // as the table name and the object name; ObjectCode is the separate code.
            result.RegisteredUDOName = TableName;
            result.RegisteredUDOCode = ObjectCode;
            result.ArchiveTableName = ArchiveTableName;
            // Of the capability flags only logging, find and delete are switched on; archive,
            // cancel, close, default form and year transfer stay off.
            result.CanLog = BoYesNoEnum.tYES;
            // Find mode is what the columns from DefineFindColumns are used for.
            result.CanFind = BoYesNoEnum.tYES;
            result.CanArchive = BoYesNoEnum.tNO;
            result.CanCancel = BoYesNoEnum.tNO;
            result.CanDelete = BoYesNoEnum.tYES;
            result.CanClose = BoYesNoEnum.tNO;
            // With this off, no generic form is generated for the object, so data entry relies on
            // a form defined elsewhere.
            result.CanCreateDefaultForm = BoYesNoEnum.tNO;
            result.CanYearTransfer = BoYesNoEnum.tNO;
            // The root node "CT_ProcessForce" takes the infos list as its children; both the node
            // and its one entry use bou_FullReadNone as their options.
            result.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                                                         infos);

            return result;
        }

        /// <summary>
        /// The child tables are named by string rather than by type, so the compiler does not check
        /// these names against the child classes.
        /// </summary>
        protected override void SetChildTables()
        {
            // AddRange appends nine names; calling this method twice would add each name a second
            // time.
            ChildTablesClasses.AddRange(new[]
                                            {
                                                "TestProtocolPropertiesTable",
                                                "TestProtocolResourcesTable",
                                                "TestProtocolItemsTable",
                                                "TestProtocolAttachmentsTable",
                                                "TestProtocolItemPropertiesTable",
                                                "TestProtocolItemPropertyBusinessPartnerRelationsTable",
                                                "TestProtocolPropertiesBusinessPartnerRelationsTable",
                                                "TestProtocolFrequencyRulesTable",
                                                "TestProtocolQualityPlansTable"
                                            });
        }

        /// <summary>
        /// Returns 48 header fields, field0 to field47. Alpha and numeric fields get an edit size,
        /// while date, float and memo fields get a subtype or nothing. Names are given without the
        /// "U_" prefix that the find columns use.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            var list = new List<IUDOField>();
            IUDOField field0 = new UDOTableField();
            field0.SetName("TestPrclCode");
            field0.SetDescription("Test Protocol Code");
            field0.SetType(BoFieldTypes.db_Alpha);
            // The 20-character size matters because DefineKeys makes this column the unique key of
            // the table.
            field0.SetEditSize(20);
            list.Add(field0);
            IUDOField field1 = new UDOTableField();
            field1.SetName("TestPrclName");
            field1.SetDescription("Test Protocol Name");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(100);
            list.Add(field1);
            IUDOField field2 = new UDOTableField();
            field2.SetName("GrpCode");
            field2.SetDescription("Test Protocol Group Code");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(20);
            list.Add(field2);
            IUDOField field3 = new UDOTableField();
            field3.SetName("ItemCode");
            field3.SetDescription("Item Code");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(50);
            list.Add(field3);
            IUDOField field4 = new UDOTableField();
            field4.SetName("RevCode");
            field4.SetDescription("Revision Code");
            field4.SetType(BoFieldTypes.db_Alpha);
            field4.SetEditSize(20);
            list.Add(field4);
            IUDOField field5 = new UDOTableField();
            field5.SetName("WhsCode");
            field5.SetDescription("Warehouse Code");
            field5.SetType(BoFieldTypes.db_Alpha);
            // Warehouse codes get only 8 characters, the shortest alpha size in the table after
            // the one-character flags.
            field5.SetEditSize(8);
            list.Add(field5);
            IUDOField field6 = new UDOTableField();
            field6.SetName("BinCode");
            field6.SetDescription("Bin Code");
            field6.SetType(BoFieldTypes.db_Alpha);
            field6.SetEditSize(20);
            list.Add(field6);
            IUDOField field7 = new UDOTableField();
            field7.SetName("TemplateCode");
            field7.SetDescription("Template Code");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetEditSize(20);
            list.Add(field7);
            IUDOField field8 = new UDOTableField();
            field8.SetName("ValidFrom");
            field8.SetDescription("Valid From");
            field8.SetType(BoFieldTypes.db_Date);
            // Date fields take st_None as their subtype and no edit size.
            field8.SetSubType(BoFldSubTypes.st_None);
            list.Add(field8);
            IUDOField field9 = new UDOTableField();
            field9.SetName("ValidTo");
            field9.SetDescription("Valid To");
            field9.SetType(BoFieldTypes.db_Date);
            field9.SetSubType(BoFldSubTypes.st_None);
            list.Add(field9);
            IUDOField field10 = new UDOTableField();
            field10.SetName("Project");
            field10.SetDescription("Project");
            field10.SetType(BoFieldTypes.db_Alpha);
            field10.SetEditSize(20);
            list.Add(field10);
            IUDOField field11 = new UDOTableField();
            field11.SetName("FrqQuantity");
            field11.SetDescription("Frequency Quantity");
            // A float with the st_Percentage subtype; FrqInputQuantityFrom and FrqInputQuantityTo
            // below are declared the same way.
            field11.SetType(BoFieldTypes.db_Float);
            field11.SetSubType(BoFldSubTypes.st_Percentage);
            list.Add(field11);
            IUDOField field12 = new UDOTableField();
            field12.SetName("FrqPercentage");
            field12.SetDescription("Frequency Percentage");
            field12.SetType(BoFieldTypes.db_Alpha);
            field12.SetEditSize(50);
            list.Add(field12);
            IUDOField field13 = new UDOTableField();
            field13.SetName("FrqUoM");
            field13.SetDescription("Frequency UoM");
            field13.SetType(BoFieldTypes.db_Alpha);
            field13.SetEditSize(20);
            list.Add(field13);
            IUDOField field14 = new UDOTableField();
            field14.SetName("FrqRemarks");
            field14.SetDescription("Frequency Remarks");
            // Memo fields carry no edit size; Instructions at the end of the list is declared the
            // same way, with an explicit st_None subtype.
            field14.SetType(BoFieldTypes.db_Memo);
            list.Add(field14);
            IUDOField field15 = new UDOTableField();
            field15.SetName("FrqTimeBtwnTests");
            field15.SetDescription("Frequency Time Between Tests");
            field15.SetType(BoFieldTypes.db_Alpha);
            field15.SetEditSize(20);
            list.Add(field15);
            IUDOField field16 = new UDOTableField();
            field16.SetName("FrqAfterNoBatch");
            field16.SetDescription("Frequency After No. of Batches");
            field16.SetType(BoFieldTypes.db_Numeric);
            field16.SetSubType(BoFldSubTypes.st_None);
            // An 11-digit numeric field for a count of batches; the other numeric fields below use
            // st_Quantity and set no edit size.
            field16.SetEditSize(11);
            list.Add(field16);
            IUDOField field17 = new UDOTableField();
            field17.SetName("FrqRecInspDate");
            field17.SetDescription("Record Inspection Date");
            field17.SetType(BoFieldTypes.db_Alpha);
            // The first of many one-character alpha fields, each holding a single-letter code;
            // only FrqRefersTo and TrsMnfPickRcptEmptyBpNot4All get a default value.
            field17.SetEditSize(1);
            list.Add(field17);
            IUDOField field18 = new UDOTableField();
            field18.SetName("FrqSpecDate");
            field18.SetDescription("Frequency Specific Date");
            field18.SetType(BoFieldTypes.db_Date);
            field18.SetSubType(BoFldSubTypes.st_None);
            list.Add(field18);
            IUDOField field19 = new UDOTableField();
            field19.SetName("FrqLastTestDate");
            field19.SetDescription("Frequency Last Test Date");
            field19.SetType(BoFieldTypes.db_Date);
            field19.SetSubType(BoFldSubTypes.st_None);
            list.Add(field19);
            IUDOField field20 = new UDOTableField();
            field20.SetName("FrqNextTestDate");
            field20.SetDescription("Frequency Next Test Date");
            field20.SetType(BoFieldTypes.db_Date);
            field20.SetSubType(BoFldSubTypes.st_None);
            list.Add(field20);
            IUDOField field21 = new UDOTableField();
            field21.SetName("FrqNumberOfSamples");
            field21.SetDescription("Frequency Number of Samples");
            field21.SetType(BoFieldTypes.db_Numeric);
            field21.SetSubType(BoFldSubTypes.st_Quantity);
            list.Add(field21);
            IUDOField field22 = new UDOTableField();
            field22.SetName("FrqInputQuantityFrom");
            field22.SetDescription("Frequency Input Quantity From");
            field22.SetType(BoFieldTypes.db_Float);
            field22.SetSubType(BoFldSubTypes.st_Percentage);
            list.Add(field22);
            IUDOField field23 = new UDOTableField();
            field23.SetName("FrqInputQuantityTo");
            field23.SetDescription("Frequency Input Quantity To");
            field23.SetType(BoFieldTypes.db_Float);
            field23.SetSubType(BoFldSubTypes.st_Percentage);
            list.Add(field23);
            IUDOField field24 = new UDOTableField();
            field24.SetName("FrqAcceptanceNumber");
            field24.SetDescription("Frequency Acceptance Number (Ac)");
            field24.SetType(BoFieldTypes.db_Numeric);
            field24.SetSubType(BoFldSubTypes.st_Quantity);
            list.Add(field24);
            IUDOField field25 = new UDOTableField();
            field25.SetName("FrqRejectionNumber");
            field25.SetDescription("Frequency Rejection Number (Re)");
            field25.SetType(BoFieldTypes.db_Numeric);
            field25.SetSubType(BoFldSubTypes.st_Quantity);
            list.Add(field25);
            IUDOField field26 = new UDOTableField();
            field26.SetName("FrqAutoCreate");
            field26.SetDescription("Frequency Auto Create");
            field26.SetType(BoFieldTypes.db_Alpha);
            field26.SetEditSize(1);
            list.Add(field26);
            IUDOField field27 = new UDOTableField();
            field27.SetName("FrqCreatePool");
            field27.SetDescription("Frequency Create Pool");
            field27.SetType(BoFieldTypes.db_Alpha);
            field27.SetEditSize(1);
            list.Add(field27);
            IUDOField field28 = new UDOTableField();
            field28.SetName("FrqRefersTo");
            field28.SetDescription("Frequency Refers To");
            field28.SetType(BoFieldTypes.db_Alpha);
            field28.SetEditSize(1);
            // New rows start with "D" here unless a value is supplied.
            field28.DefaultValue = "D";
            list.Add(field28);
            IUDOField field29 = new UDOTableField();
            field29.SetName("FrqParamsFromQPlan");
            field29.SetDescription("Frequency Params From Quality Plan");
            field29.SetType(BoFieldTypes.db_Alpha);
            field29.SetEditSize(1);
            list.Add(field29);
            IUDOField field30 = new UDOTableField();
            field30.SetName("FrqARObligatory");
            field30.SetDescription("Frequency Ac, Re Obligatory");
            field30.SetType(BoFieldTypes.db_Alpha);
            field30.SetEditSize(1);
            list.Add(field30);
            // Declared as the concrete UDOTableField rather than IUDOField, but it goes into the
            // same List<IUDOField> and is treated like the others.
            UDOTableField field31 = new UDOTableField();
            field31.SetName("UseFreqRules");
            field31.SetDescription("Use Frequency Rules");
            field31.SetType(BoFieldTypes.db_Alpha);
            field31.SetEditSize(1);
            list.Add(field31);
            IUDOField field32 = new UDOTableField();
            field32.SetName("TrsPurGdsRcptPo");
            field32.SetDescription("Trans. Goods Receipt PO");
            field32.SetType(BoFieldTypes.db_Alpha);
            field32.SetEditSize(1);
            list.Add(field32);
            IUDOField field33 = new UDOTableField();
            field33.SetName("TrsPurGdsRcptPoBp");
            field33.SetDescription("Trans. Goods Receipt PO BP");
            field33.SetType(BoFieldTypes.db_Alpha);
            // The business-partner fields are 15 characters wide, unlike the one-character flag
            // next to them.
            field33.SetEditSize(15);
            list.Add(field33);
            IUDOField field34 = new UDOTableField();
            field34.SetName("TrsPurApInv");
            field34.SetDescription("Trans. AP Invoice");
            field34.SetType(BoFieldTypes.db_Alpha);
            field34.SetEditSize(1);
            list.Add(field34);
            IUDOField field35 = new UDOTableField();
            field35.SetName("TrsMnfPickRcpt");
            field35.SetDescription("Trans. Pick Receipt");
            field35.SetType(BoFieldTypes.db_Alpha);
            field35.SetEditSize(1);
            list.Add(field35);
            IUDOField field36 = new UDOTableField();
            field36.SetName("TrsMnfPickRcptBp");
            field36.SetDescription("Trans. Pick Receipt BP");
            field36.SetType(BoFieldTypes.db_Alpha);
            field36.SetEditSize(15);
            list.Add(field36);
            IUDOField field37 = new UDOTableField();
            field37.SetName("TrsMnfPickRcptEmptyBpNot4All");
            field37.SetDescription("Trans. Pick Receipt Empty BP Not 4 All");
            field37.SetType(BoFieldTypes.db_Alpha);
            field37.SetEditSize(1);
            // New rows start with "N" for this flag.
            field37.DefaultValue = "N";
            list.Add(field37);
            IUDOField field38 = new UDOTableField();
            field38.SetName("TrsMnfGdsRcpt");
            field38.SetDescription("Trans. Goods Receipt");
            field38.SetType(BoFieldTypes.db_Alpha);
            field38.SetEditSize(1);
            list.Add(field38);
            IUDOField field39 = new UDOTableField();
            field39.SetName("TrsMnfOrder");
            field39.SetDescription("Trans. Manufacturing Order");
            field39.SetType(BoFieldTypes.db_Alpha);
            field39.SetEditSize(1);
            list.Add(field39);
            IUDOField field40 = new UDOTableField();
            // Unlike the surrounding one-character transaction flags, the operation code is a
            // 20-character value.
            field40.SetName("TrsOprCode");
            field40.SetDescription("Trans. Operation Code");
            field40.SetType(BoFieldTypes.db_Alpha);
            field40.SetEditSize(20);
            list.Add(field40);
            IUDOField field41 = new UDOTableField();
            field41.SetName("TsrOnly4MorWithOperation");
            field41.SetDescription("Trans. Only for MOR With Operation");
            field41.SetType(BoFieldTypes.db_Alpha);
            field41.SetEditSize(1);
            list.Add(field41);
            IUDOField field42 = new UDOTableField();
            field42.SetName("TrsInvBtchReTest");
            field42.SetDescription("Trans. Batch Re-Test");
            field42.SetType(BoFieldTypes.db_Alpha);
            field42.SetEditSize(1);
            list.Add(field42);
            IUDOField field43 = new UDOTableField();
            field43.SetName("TrsInvSnReTest");
            field43.SetDescription("Trans. Serial Re-Test");
            field43.SetType(BoFieldTypes.db_Alpha);
            field43.SetEditSize(1);
            list.Add(field43);
            IUDOField field44 = new UDOTableField();
            field44.SetName("StockTrans");
            field44.SetDescription("Stock Transfer");
            field44.SetType(BoFieldTypes.db_Alpha);
            field44.SetEditSize(1);
            list.Add(field44);
            IUDOField field45 = new UDOTableField();
            field45.SetName("TrsCpl");
            field45.SetDescription("Complaint");
            field45.SetType(BoFieldTypes.db_Alpha);
            field45.SetEditSize(1);
            list.Add(field45);
            IUDOField field46 = new UDOTableField();
            field46.SetName("TrsLinkSNsBatchesAuto");
            field46.SetDescription("Link Serial Nos or Batches Automatically");
            field46.SetType(BoFieldTypes.db_Alpha);
            field46.SetEditSize(1);
            list.Add(field46);
            IUDOField field47 = new UDOTableField();
            // The memo type holds the free-text instructions without the size limit that alpha
            // fields have.
            field47.SetName("Instructions");
            field47.SetDescription("Instructions");
            field47.SetType(BoFieldTypes.db_Memo);
            field47.SetSubType(BoFldSubTypes.st_None);
            list.Add(field47);
            return list;
        }

        /// <summary>
        /// Returns 14 search columns, only a subset of the header fields. "Code" is the object's
        /// own key column; the others use the "U_" prefix plus a name from DefineHeaderFields, so
        /// renaming a header field means renaming its alias here too.
        /// </summary>
        private List<IUDOFindColumn> DefineFindColumns()
        {
            var list = new List<IUDOFindColumn>();
            IUDOFindColumn findColumn0 = new UDOFindColumn();
            findColumn0.SetColumnAlias("Code");
            findColumn0.SetColumnDescription("Code");
            list.Add(findColumn0);
            IUDOFindColumn findColumn1 = new UDOFindColumn();
            // "U_TestPrclCode" matches the field named "TestPrclCode" in DefineHeaderFields and
            // the key column in DefineKeys.
            findColumn1.SetColumnAlias("U_TestPrclCode");
            findColumn1.SetColumnDescription("Test Protocol Code");
            list.Add(findColumn1);
            IUDOFindColumn findColumn2 = new UDOFindColumn();
            findColumn2.SetColumnAlias("U_TestPrclName");
            findColumn2.SetColumnDescription("Test Protocol Name");
            list.Add(findColumn2);
            IUDOFindColumn findColumn3 = new UDOFindColumn();
            findColumn3.SetColumnAlias("U_GrpCode");
            findColumn3.SetColumnDescription("Test Protocol Group Code");
            list.Add(findColumn3);
            IUDOFindColumn findColumn4 = new UDOFindColumn();
            findColumn4.SetColumnAlias("U_ItemCode");
            findColumn4.SetColumnDescription("Item Code");
            list.Add(findColumn4);
            IUDOFindColumn findColumn5 = new UDOFindColumn();
            findColumn5.SetColumnAlias("U_RevCode");
            findColumn5.SetColumnDescription("Revision Code");
            list.Add(findColumn5);
            IUDOFindColumn findColumn6 = new UDOFindColumn();
            findColumn6.SetColumnAlias("U_WhsCode");
            findColumn6.SetColumnDescription("Warehouse Code");
            list.Add(findColumn6);
            IUDOFindColumn findColumn7 = new UDOFindColumn();
            findColumn7.SetColumnAlias("U_TemplateCode");
            findColumn7.SetColumnDescription("Template Code");
            list.Add(findColumn7);
            IUDOFindColumn findColumn8 = new UDOFindColumn();
            findColumn8.SetColumnAlias("U_ValidFrom");
            findColumn8.SetColumnDescription("Valid from");
            list.Add(findColumn8);
            IUDOFindColumn findColumn9 = new UDOFindColumn();
            findColumn9.SetColumnAlias("U_ValidTo");
            findColumn9.SetColumnDescription("Valid to");
            list.Add(findColumn9);
            IUDOFindColumn findColumn10 = new UDOFindColumn();
            findColumn10.SetColumnAlias("U_Project");
            findColumn10.SetColumnDescription("Project");
            list.Add(findColumn10);
            // Like field31, these last three use the concrete UDOFindColumn type and go into the
            // same interface list.
            UDOFindColumn findColumn11 = new UDOFindColumn();
            findColumn11.SetColumnAlias("U_UseFreqRules");
            findColumn11.SetColumnDescription("Use Frequency Rules");
            list.Add(findColumn11);
            UDOFindColumn findColumn12 = new UDOFindColumn();
            findColumn12.SetColumnAlias("U_FrqParamsFromQPlan");
            findColumn12.SetColumnDescription("Frequency Params From Quality Plan");
            list.Add(findColumn12);
            UDOFindColumn findColumn13 = new UDOFindColumn();
            findColumn13.SetColumnAlias("U_TrsLinkSNsBatchesAuto");
            findColumn13.SetColumnDescription("Link Serial Nos or Batches Automatically");
            list.Add(findColumn13);
            return list;
        }

        /// <summary>
        /// Declares one index named "Index" on TestPrclCode. It is unique, so saving a second
        /// record with a test protocol code already in use, for example "TP-01" twice, is rejected
        /// by the database.
        /// </summary>
        private List<IUDOTableKey> DefineKeys()
        {
            var list = new List<IUDOTableKey>();
            // The column is given without the "U_" prefix, in the same form as SetName in
            // DefineHeaderFields, and the key is tied to the TableName member.
            UDOTableKey udoTableKey0 = new UDOTableKey("Index", TableName, "TestPrclCode");
            udoTableKey0.Unique = BoYesNoEnum.tYES;
            list.Add(udoTableKey0);
            return list;
        }
    }
}
