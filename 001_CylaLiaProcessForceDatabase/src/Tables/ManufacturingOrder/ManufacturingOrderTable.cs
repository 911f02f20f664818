/*
 * Builds the header table of the manufacturing order document object and registers it with the DI
 * API setup layer. CreateUDOTable combines the header fields, the find-window columns, the report
 * layout and the authorization entries into one UDOTable and sets its document flags.
 * SetChildTables names the fifteen child table classes of the same object as strings. AfterInstall
 * fills a null U_Origin on five child tables when the current version is old enough, and then
 * calls the base implementation. ConnectionHolder.DbType drives both the layout choice and the
 * upgrade queries, but an unsupported type is handled differently in each.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Translations;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.UDO;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall]
    public partial class ManufacturingOrderTable : UDOManager
    {
        /// <summary>
        /// Passes the connection straight to UDOManager and keeps no state of its own, so each
        /// table definition is rebuilt on every call to CreateUDOTable.
        /// </summary>
        public ManufacturingOrderTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Assembles the whole header definition in one pass: authorizations, a layout matching the
        /// database, the field list, the find columns, then the table flags. Each call builds new
        /// lists and a new UDOTable, so nothing is shared between calls.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // The header permission is bound to the object code and to "DORBEFEN_MOROpBind". The
            // refresh planned costs permission is a separate entry under the same parent, so it
            // can be granted or refused on its own. Both default to no access.
            List<DocumentAuthorizationInfo> documentAuthorizationList = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(HEADER_TABLE_NAME, "Manufacturing Order", "DORBEFEN_MORSS", BoUPTOptions.bou_FullReadNone, 4, new string[] { OBJECT_CODE, "DORBEFEN_MOROpBind"} ),
                new DocumentAuthorizationInfo("DORBEFEN_MORREFPC","Refresh Planned Costs","DORBEFEN_MORSS",BoUPTOptions.bou_FullReadNone,4,new string[]{ "DORBEFEN_MorRefPC"} )
            };
            // A single English layout is registered. Its .rpt path is relative, so the report file
            // must exist under UI\Reports with exactly this name.
            List<DocumentLayoutInfo> documentLayoutInfos = new List<DocumentLayoutInfo>();
            // Only MSSQL2005 selects the SQL report. Every other value, including HANA and any
            // unsupported type, gets the HANA report. AfterInstall throws on an unsupported type
            // instead, so this fallback is reached without an error.
            if (ConnectionHolder.DbType == DatabaseType.MSSQL2005)
                documentLayoutInfos.Add(new DocumentLayoutInfo("Manufacturing Order (System)", "UI\\Reports\\PF_MOR_SQL_EN.rpt", true, BoLanguages.ln_English));
            else
                documentLayoutInfos.Add(new DocumentLayoutInfo("Manufacturing Order (System)", "UI\\Reports\\PF_MOR_HANA_EN.rpt", true, BoLanguages.ln_English));

            // The field list and the find-column list are built before the table because UDOTable
            // takes both in its constructor. The find aliases refer to fields defined in
            // CreateFieldsForHeaderTable.
            var headerFields = CreateFieldsForHeaderTable();
            // Find columns with a U_ prefix must match a header field name of the same spelling.
            // Renaming a field without changing its alias leaves the find column pointing at a
            // column that does not exist.
            var findColumns = CreateFindColumnsList();
            // bott_Document makes this a document-type table. The archive name, series management
            // and the DocEntry, DocNum and Series find columns below depend on that type.
            var headerTable = new UDOTable(headerFields, findColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_Document);
            headerTable.RegisteredUDOName = OBJECT_NAME;
            headerTable.RegisteredUDOCode = OBJECT_CODE;
            // Archiving is enabled, and ArchiveTableName further down names the table that
            // receives archived rows.
            headerTable.CanArchive = BoYesNoEnum.tYES;
            // Cancel, close, delete and year transfer are all switched off. The object offers no
            // built-in way to remove or close a record, so any status change goes through the
            // Status field.
            headerTable.CanCancel = BoYesNoEnum.tNO;
            headerTable.CanClose = BoYesNoEnum.tNO;
            // No default form is generated for this object, so a form for it must be supplied
            // separately.
            headerTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            headerTable.CanDelete = BoYesNoEnum.tNO;
            // Find is enabled, and it shows the columns from CreateFindColumnsList in the order
            // they were added.
            headerTable.CanFind = BoYesNoEnum.tYES;
            // Logging is on, so changes to header records are kept in the object's change log.
            headerTable.CanLog = BoYesNoEnum.tYES;
            headerTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Series management is enabled together with a Series find column.
            headerTable.ManageSeries = BoYesNoEnum.tYES;
            // The report type is tied to OBJECT_CODE and carries the layout chosen above, so the
            // report is offered only for documents of this object.
            headerTable.ReportType = new ReportTypeUDO("ManufacturingOrderReportType", "", OBJECT_CODE, documentLayoutInfos);
            // The two document permissions built above are attached under a "CT_ProcessForce"
            // parent entry, which also defaults to no access.
            headerTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationList);
            // Archived manufacturing orders are written to this table name. Changing it after
            // installation would separate the object from rows that were already archived.
            headerTable.ArchiveTableName = "DORBEFEN_AMOR";

            return headerTable;
        }

        /// <summary>
        /// Builds the seventeen columns of the find window in display order. DocEntry, DocNum and
        /// Series are system columns and carry no prefix, while the rest use the U_ prefix of the
        /// user fields defined on the header.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            // The list keeps references, which is why a new UDOFindColumn is created before each
            // entry. Reusing one instance would make every entry show the last alias that was set.
            List<IUDOFindColumn> udoFindColumns = new List<IUDOFindColumn>();

            // Each block is the same three steps: create, set the alias the find query reads, set
            // the label the user sees. Only the alias has to match a database column.
            IUDOFindColumn column = new UDOFindColumn();
            column.SetColumnAlias("DocEntry");
            column.SetColumnDescription("Document Entry");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("DocNum");
            column.SetColumnDescription("Document No.");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("Series");
            column.SetColumnDescription("Series");
            udoFindColumns.Add(column);

            // U_ItemCode is the first user-field column. Every alias from here on needs a field of
            // the same name without the prefix in CreateFieldsForHeaderTable.
            column = new UDOFindColumn();
            column.SetColumnAlias("U_ItemCode");
            column.SetColumnDescription("Item Code");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_Description");
            column.SetColumnDescription("Description");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_Status");
            column.SetColumnDescription("Status");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_Revision");
            column.SetColumnDescription("Revision");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_Quantity");
            column.SetColumnDescription("Planned Quantity");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_ActualQty");
            column.SetColumnDescription("Actual Quantity");
            udoFindColumns.Add(column);

            // The label is the short "UoM", while the field itself is described as "Unit of
            // Measure". Only the label changes in the find window.
            column = new UDOFindColumn();
            column.SetColumnAlias("U_InventoryUoM");
            column.SetColumnDescription("UoM");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_Priority");
            column.SetColumnDescription("Priority");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_SchedulingMtd");
            column.SetColumnDescription("Scheduling Method");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_Warehouse");
            column.SetColumnDescription("Warehouse Code");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_Factor");
            column.SetColumnDescription("Factor");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_Remarks");
            column.SetColumnDescription("Remarks");
            udoFindColumns.Add(column);

            // The parent columns are listed DocNum first and DocEntry second, the reverse of their
            // order among the fields. The find window follows this order, not the field order.
            column = new UDOFindColumn();
            column.SetColumnAlias("U_ParentMorDocNum");
            column.SetColumnDescription("Parent MOR DocNum");
            udoFindColumns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_ParentMorDocEntry");
            column.SetColumnDescription("Parent MOR DocEntry");
            udoFindColumns.Add(column);

            return udoFindColumns;
        }

        /// <summary>
        /// Returns the user field definitions of the header in a fixed sequence. Every field sets a
        /// name and a description, and most also set a type, a size, a subtype, a default or a list
        /// of valid values.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> udoFields = new List<IUDOField>();
            // Names are given without the U_ prefix. The find columns and the upgrade queries
            // refer to them with the prefix.
            IUDOField field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetEditSize(50);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);


            field = new UDOTableField();
            field.SetName("Description");
            field.SetDescription("Description");
            field.SetEditSize(200);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            // Status is limited to six two-letter codes. Three characters leave room for each
            // code.
            field = new UDOTableField();
            field.SetName("Status");
            field.SetDescription("Status");
            field.SetEditSize(3);
            field.SetType(BoFieldTypes.db_Alpha);
            // Each description is looked up through Translation with a key ending in the code, so
            // the text shown depends on the language loaded when this list is built. Adding a
            // status needs both a code here and a matching translation key.
            field.ValidValuesMD.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
            field.ValidValuesMD.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
            field.ValidValuesMD.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
            field.ValidValuesMD.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
            field.ValidValuesMD.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
            field.ValidValuesMD.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("Revision");
            field.SetDescription("Revision");
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("RevisionName");
            field.SetDescription("Revision Name");
            field.SetEditSize(100);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            // Planned and actual quantity share the same float type with the quantity subtype, so
            // both follow the same quantity precision.
            field = new UDOTableField();
            field.SetName("Quantity");
            field.SetDescription("Planned Quantity");
            field.SetEditSize(10);
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("ActualQty");
            field.SetDescription("Actual Quantity");
            field.SetEditSize(10);
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("InventoryUoM");
            field.SetDescription("Unit of Measure");
            field.SetEditSize(100);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            // Dates use edit size 0 with db_Date. The matching time values are separate fields of
            // the same type with the st_Time subtype.
            field = new UDOTableField();
            field.SetName("RequiredDate");
            field.SetDescription("Required Date");
            field.SetEditSize(0);
            field.SetType(BoFieldTypes.db_Date);
            udoFields.Add(field);

            // RequiredTime is the only time field with a default, set to "0". The other time
            // fields have none.
            field = new UDOTableField();
            field.SetName("RequiredTime");
            field.SetDescription("Required Time");
            field.SetEditSize(0);
            field.DefaultValue = "0";
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("PlannedStartDate");
            field.SetDescription("Planned Start Date");
            field.SetEditSize(0);
            field.SetType(BoFieldTypes.db_Date);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("PlannedEndDate");
            field.SetDescription("Planned End Date");
            field.SetEditSize(0);
            field.SetType(BoFieldTypes.db_Date);
            udoFields.Add(field);

            // Priority is numeric with no valid-values list, so any integer that fits ten digits
            // is accepted.
            field = new UDOTableField();
            field.SetName("Priority");
            field.SetDescription("Priority");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            udoFields.Add(field);

            // SchedulingMtd is free text up to twenty characters and defaults to "Forward". No
            // valid values restrict it.
            field = new UDOTableField();
            field.SetName("SchedulingMtd");
            field.SetDescription("Scheduling Method");
            field.DefaultValue = "Forward";
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("Warehouse");
            field.SetDescription("Warehouse");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("Factor");
            field.SetDescription("Factor");
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            udoFields.Add(field);

            // No type is set for this field, so it keeps whatever type UDOTableField starts with.
            // The find column "Series" has no prefix and reads the system column, not this
            // U_Series field.
            field = new UDOTableField();
            field.SetName("Series");
            field.SetDescription("Series");
            field.SetEditSize(15);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("BOMCode");
            field.SetDescription("Bill of Materials Code");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("RtgCode");
            field.SetDescription("Routing Code");
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("RtgName");
            field.SetDescription("Routing Name");
            field.SetEditSize(100);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            // OcrCode and OcrCode2 to OcrCode5 are five parallel alpha fields of eight characters
            // each. They are described as a distribution rule and four costing codes.
            field = new UDOTableField();
            field.SetName("OcrCode");
            field.SetDescription("Distribution Rule");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode2");
            field.SetDescription("Costing Code 2");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode3");
            field.SetDescription("Costing Code 3");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode4");
            field.SetDescription("Costing Code 4");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode5");
            field.SetDescription("Costing Code 5");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("Project");
            field.SetDescription("Project");
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Alpha);
            udoFields.Add(field);

            // Remarks is a memo field with no edit size and is one of the find columns.
            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            udoFields.Add(field);

            //Price,AbsManTime
            field = new UDOTableField();
            // Price uses the price subtype, so it follows the price precision rather than the
            // quantity precision.
            field.SetName("Price");
            field.SetDescription("Price");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            field.SetEditSize(1);
            udoFields.Add(field);

            // Absolute manufacturing time is a numeric field of up to eleven digits, with no time
            // subtype.
            field = new UDOTableField();
            field.SetName("AbsManTime");
            field.SetDescription("Absolute Manufacturing Time");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            udoFields.Add(field);

            // Planned start and end times pair with PlannedStartDate and PlannedEndDate above,
            // keeping date and time of day in separate columns.
            field = new UDOTableField();
            field.SetName("PlannedStartTime");
            field.SetDescription("Planned Start Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("PlannedEndTime");
            field.SetDescription("Planned End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            udoFields.Add(field);

            // The parent order is stored twice, once as DocEntry and once as DocNum, both numeric.
            // Each also has its own find column.
            field = new UDOTableField();
            field.SetName("ParentMorDocEntry");
            field.SetDescription("Parent MOR Order DocEntry");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("ParentMorDocNum");
            field.SetDescription("Parent MOR DocNum");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            udoFields.Add(field);
            // BatchSize defaults to "1". The quantity subtype keeps it on the same precision as
            // the planned quantity.
            field = new UDOTableField();
            field.SetName("BatchSize");
            field.SetDescription("Batch Size");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.DefaultValue = "1";
            udoFields.Add(field);

            // The journal transaction is held as a numeric id of up to eleven digits.
            field = new UDOTableField();
            field.SetName("JrnlTransId");
            field.SetEditSize(11);
            field.SetDescription("Journal Transaction Id");
            field.SetType(BoFieldTypes.db_Numeric);
            udoFields.Add(field);

            // The batch number is kept as text of up to thirty-six characters.
            field = new UDOTableField();
            field.SetName("DistNumber");
            field.SetDescription("Batch Number");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(36);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("Classification");
            field.SetDescription("Classification");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(10);
            udoFields.Add(field);

            // ProdType holds one character, defaults to "I" and accepts only "I" or "E". The
            // default must stay one of these valid values.
            field = new UDOTableField();
            field.SetName("ProdType");
            field.SetDescription("Production Type");
            field.SetEditSize(1);
            field.SetType(BoFieldTypes.db_Alpha);
            field.DefaultValue = "I";
            field.ValidValuesMD.Add("I", Translation.GetTranslatedMessage("ProdTypeFieldI"));
            field.ValidValuesMD.Add("E", Translation.GetTranslatedMessage("ProdTypeFieldE"));
            udoFields.Add(field);

            // The subcontractor code is free text of up to twenty characters. It is defined next
            // to ProdType, but nothing here links the two.
            field = new UDOTableField();
            field.SetName("SubcontractorCode");
            field.SetDescription("Subcontractor Code ");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            udoFields.Add(field);
            
            // CloseDate is a plain date field. Close is switched off on the table, so this value
            // is set only through the field itself.
            field = new UDOTableField();
            field.SetName("CloseDate");
            field.SetDescription("CloseDate");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(11);
            udoFields.Add(field);
            
            // ReworkQty and TotalQty both default to "0" and use the quantity subtype.
            field = new UDOTableField();
            field.SetName("ReworkQty");
            field.SetDescription("Rework Quantity");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.DefaultValue = "0";
            field.SetEditSize(11);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("TotalQty");
            field.SetDescription("Total Quantity");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.DefaultValue = "0";
            field.SetEditSize(11);
            udoFields.Add(field);

            // This variable is declared as the concrete UDOTableField rather than IUDOField. It
            // can still be added to the list because UDOTableField implements that interface.
            UDOTableField field2017 = new UDOTableField();
            field2017.SetName("Yield");
            field2017.SetDescription("Yield Percentage");
            field2017.SetType(BoFieldTypes.db_Float);
            field2017.SetSubType(BoFldSubTypes.st_Percentage);
            field2017.SetEditSize(11);
            // The five yield fields use the percentage subtype and default to "100", so a new
            // order starts with a full yield unless one is entered.
            field2017.DefaultValue = "100";
            udoFields.Add(field2017);

            field2017 = new UDOTableField();
            field2017.SetName("ActualYield");
            field2017.SetDescription("Actual Yield");
            field2017.SetType(BoFieldTypes.db_Float);
            field2017.SetSubType(BoFldSubTypes.st_Percentage);
            field2017.SetEditSize(11);
            field2017.DefaultValue = "100";
            udoFields.Add(field2017);

            field2017 = new UDOTableField();
            field2017.SetName("ItemYield");
            field2017.SetDescription("Item Yield");
            field2017.SetType(BoFieldTypes.db_Float);
            field2017.SetSubType(BoFldSubTypes.st_Percentage);
            field2017.SetEditSize(11);
            field2017.DefaultValue = "100";
            udoFields.Add(field2017);

            field2017 = new UDOTableField();
            field2017.SetName("CoproductYield");
            field2017.SetDescription("Coproduct Yield");
            field2017.SetType(BoFieldTypes.db_Float);
            field2017.SetSubType(BoFldSubTypes.st_Percentage);
            field2017.SetEditSize(11);
            field2017.DefaultValue = "100";
            udoFields.Add(field2017);

            field2017 = new UDOTableField();
            field2017.SetName("ScrapYield");
            field2017.SetDescription("Scrap Yield");
            field2017.SetType(BoFieldTypes.db_Float);
            field2017.SetSubType(BoFldSubTypes.st_Percentage);
            field2017.SetEditSize(11);
            field2017.DefaultValue = "100";
            udoFields.Add(field2017);

            // The four formula fields are memo fields that store text. Nothing here evaluates
            // them.
            field2017 = new UDOTableField();
            field2017.SetName("YieldFormula");
            field2017.SetDescription("Yield Formula");
            field2017.SetType(BoFieldTypes.db_Memo);
            udoFields.Add(field2017);

            field2017 = new UDOTableField();
            field2017.SetName("ItemFormula");
            field2017.SetDescription("Item Formula");
            field2017.SetType(BoFieldTypes.db_Memo);
            udoFields.Add(field2017);

            field2017 = new UDOTableField();
            field2017.SetName("ScrapFormula");
            field2017.SetDescription("Scrap Formula");
            field2017.SetType(BoFieldTypes.db_Memo);
            udoFields.Add(field2017);

            field2017 = new UDOTableField();
            field2017.SetName("CoproductFormula");
            field2017.SetDescription("Coproduct Formula");
            field2017.SetType(BoFieldTypes.db_Memo);
            udoFields.Add(field2017);

            // Freeze is a one-character flag that defaults to "N". No valid values are defined, so
            // any single character is accepted.
            field = new UDOTableField();
            field.SetName("Freeze");
            field.SetDescription("Gantt Freeze");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            udoFields.Add(field);
 
            // Instructions and TechInstructions are memo fields with no size limit set.
            field = new UDOTableField();
            field.SetName("Instructions");
            field.SetDescription("Instructions");
            field.SetType(BoFieldTypes.db_Memo);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("TechInstructions");
            field.SetDescription("Tech Instructions");
            field.SetType(BoFieldTypes.db_Memo);
            udoFields.Add(field);

            // The six cost fields all use float with the price subtype and no edit size or
            // default.
            field = new UDOTableField();
            field.SetName("FixedCost");
            field.SetDescription("FixedCost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("VariableCost");
            field.SetDescription("VariableCost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);            
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("ActCost");
            field.SetDescription("Actual Cost Value");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("ItemCost");
            field.SetDescription("Item Cost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("ItemResources");
            field.SetDescription("Item Resources");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("CostTotal");
            field.SetDescription("Total Cost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(field);


            // IsRescheduled follows the same one-character "N" default as Freeze, also without
            // valid values.
            field = new UDOTableField();
            field.SetName("IsRescheduled");
            field.SetDescription("IsRescheduled");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            udoFields.Add(field);

            // The four recommendation fields mirror the planned start and end fields: two times
            // with the st_Time subtype and size 10, and two dates with size 0.
            field = new UDOTableField();
            field.SetName("RecommendationStartTime");
            field.SetDescription("Recommendation Start Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("RecommendationEndTime");
            field.SetDescription("Recommendation End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("RecommendationStartDate");
            field.SetDescription("Recommendation Start Date");
            field.SetEditSize(0);
            field.SetType(BoFieldTypes.db_Date);
            udoFields.Add(field);

            field = new UDOTableField();
            field.SetName("RecommendationEndDate");
            field.SetDescription("Recommendation End Date");
            field.SetEditSize(0);
            field.SetType(BoFieldTypes.db_Date);
            udoFields.Add(field);

            return udoFields;
        }

        /// <summary>
        /// Builds the U_Origin backfill for the current database type, runs it only for versions up
        /// to 1.699, then calls the base AfterInstall. An unsupported database throws before the
        /// base call is reached.
        /// </summary>
        public override void AfterInstall(double current_version, double Final_Version, object Obj)
        {
            // The same five updates are written twice because the two databases quote identifiers
            // differently. SQL Server uses brackets and HANA uses double quotes, which also keep
            // the names case-sensitive.
            List<string> UpgradeQueryList = new List<string>();
            if (ConnectionHolder.DbType == DatabaseType.MSSQL2005)
            {
                // Each query sets U_Origin to 'BOM' only where it is null. Running it again
                // changes only rows that are still null, and values already set are left alone.
                UpgradeQueryList.Add("Update [@DORBEFEN_MOR1] set U_Origin ='BOM' where U_Origin is null");
                UpgradeQueryList.Add("Update [@DORBEFEN_MOR2] set U_Origin ='BOM' where U_Origin is null");
                UpgradeQueryList.Add("Update [@DORBEFEN_MOR3] set U_Origin ='BOM' where U_Origin is null");
                UpgradeQueryList.Add("Update [@DORBEFEN_MOR4] set U_Origin ='BOM' where U_Origin is null");
                UpgradeQueryList.Add("Update [@DORBEFEN_MOR12] set U_Origin ='BOM' where U_Origin is null");
            }
            else if (ConnectionHolder.DbType == DatabaseType.HANA)
            {
                // The table list must match the SQL Server branch: MOR1, MOR2, MOR3, MOR4 and
                // MOR12. Adding a table to one branch alone would backfill it on one database
                // only.
                UpgradeQueryList.Add("UPDATE \"@DORBEFEN_MOR1\" SET \"U_Origin\" = 'BOM' WHERE \"U_Origin\" IS NULL");
                UpgradeQueryList.Add("UPDATE \"@DORBEFEN_MOR2\" SET \"U_Origin\" = 'BOM' WHERE \"U_Origin\" IS NULL");
                UpgradeQueryList.Add("UPDATE \"@DORBEFEN_MOR3\" SET \"U_Origin\" = 'BOM' WHERE \"U_Origin\" IS NULL");
                UpgradeQueryList.Add("UPDATE \"@DORBEFEN_MOR4\" SET \"U_Origin\" = 'BOM' WHERE \"U_Origin\" IS NULL");
                UpgradeQueryList.Add("UPDATE \"@DORBEFEN_MOR12\" SET \"U_Origin\" = 'BOM' WHERE \"U_Origin\" IS NULL");
            }
            else
                throw new Exception("This database connection type is not supported.");
            // The backfill runs on SQL Server and HANA only when upgrading from version 1.699 or
            // earlier. Any other database type has already thrown before this point.
            if (ConnectionHolder.DbType == DatabaseType.MSSQL2005 || ConnectionHolder.DbType == DatabaseType.HANA)
            {
                // For example, a current_version of 1.65 or 1.699 runs all five updates, while 1.7
                // skips them. The queries are still built either way.
                if (current_version <= 1.699)
                {
                    // One recordset runs all five queries in order and is disposed when the block
                    // ends, even if a query throws. A throw here also skips the base AfterInstall
                    // call below.
                    using (CTRecordset rs = QueryManager.CreateRecordset(Token))
                    {
                        foreach (string query in UpgradeQueryList)
                        {
                            rs.DoQuery(query);
                        }
                    }
                }
            }
            // The base call comes after the backfill, so whatever UDOManager does after installing
            // runs on data that has already been updated.
            base.AfterInstall(current_version, Final_Version, Obj);
        }

        /// <summary>
        /// Registers the child tables of this object by class name, fifteen in all.
        /// </summary>
        protected override void SetChildTables()
        {
            // These are plain strings, so renaming one of these classes is not checked by the
            // compiler. The matching entry here must be changed by hand.
            ChildTablesClasses.AddRange(new string[] {
                "ManufacturingOrderCoproductsTable","ManufacturingOrderPhantomsTable","ManufacturingOrderItemsTable","ManufacturingOrderScrapTable",
                "ManufacturingOrderDocumentsTable","ManufacturingOrderSalesOrdersTable","ManufacturingOrderRoutingOperationsTable",
                "ManufacturingOrderRoutingOperationResourcesTable","ManufacturingOrderRoutingOperationResourcePropertiesTable",
                "ManufacturingOrderRoutingOperationPropertiesTable","ManufacturingOrderRoutingOperationInputOutputParametersTable",
                "ManufacturingOrderRoutingOperationInputOutputTable","ManufacturingOrderRoutingOperationTimesTable",
                "ManufacturingOrderAttachmentsTable","ManufacturingOrderRoutingOperationRelationsTable"
            });
        }
    }
}
