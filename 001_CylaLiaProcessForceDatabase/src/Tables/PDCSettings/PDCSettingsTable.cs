/*
 * Defines a master-data settings table and the object registered on it. Its header columns hold
 * display choices (theme, color, language), one-character flags, single-letter modes, longer text
 * fields and memo fields. CreateUDOTable first builds a one-entry authorization list. It then
 * combines the header fields, five find columns and an empty key list into a UDOTable and sets the
 * capability flags. It attaches the authorization last. SetChildTables adds nothing, so every
 * setting is a column on one header row.
 */
using System;
using System.Collections.Generic;
using SAPbobsCOM;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.Database.Tables.PDCSettings {
    [TableInstall(1)]
    public partial class PDCSettingsTable : UDOManager {
        public PDCSettingsTable(IUIDIConnection connection) : base(connection) {}

        protected override IUDOTable CreateUDOTable() {
            // The list holds one entry. It ties this object's TableName, description and
            // ObjectCode to the DORBEFEN_SETUP id with the bou_FullReadNone option set. The list
            // is used only at the end, when it is wrapped into the AuthorizationUDO.
            List<DocumentAuthorizationInfo> documentAuthorizationInfoList = new List<DocumentAuthorizationInfo>();
            documentAuthorizationInfoList.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_SETUP", BoUPTOptions.bou_FullReadNone, 4, new string[] { ObjectCode })); ;

            List<IUDOField> lookUpFieldsCollection = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumnsCollection = CreateFindColumnsCollection();
            // Built the same way as any master-data table here: header fields, find columns, name,
            // description, type and an empty key list.
            IUDOTable table = new UDOTable(lookUpFieldsCollection, findColumnsCollection, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());

            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            // Change logging and Find mode are on. Find uses the five columns from
            // CreateFindColumnsCollection as its search list.
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tYES;
            // Canel Document
            table.CanCancel = BoYesNoEnum.tNO;
            // Delete and Close are allowed, Cancel is not. Archived rows go to the archive table
            // named below.
            table.CanDelete = BoYesNoEnum.tYES;
            //Close Document
            table.CanClose = BoYesNoEnum.tYES;
            // Can Create Default Form?
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            // Delete own cration from year transfer
            table.CanYearTransfer = BoYesNoEnum.tNO;
            //Archive Table Name
            table.ArchiveTableName = "DORBEFEN_APDC";

            // Assigned after every capability flag is set. The group id and label come first, then
            // the same bou_FullReadNone option, then the single document entry from the top of the
            // method.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationInfoList);
            return table;
        }

        /// <summary>
        /// No child tables, so one record holds a complete set of settings in its header columns.
        /// </summary>
        protected override void SetChildTables() { }

        private List<IUDOField> CreateFieldsForHeaderTable() {
            List<IUDOField> fieldsCollection = new List<IUDOField>();

            // Fields that get a DefaultValue start new rows with that value. Theme starts as
            // BaseLight and allows up to 100 characters.
            UDOTableField theme = new UDOTableField();
            theme.SetName("Theme");
            theme.SetDescription("Theme");
            theme.SetType(BoFieldTypes.db_Alpha);
            theme.DefaultValue = "BaseLight";
            theme.SetEditSize(100);
            fieldsCollection.Add(theme);

            // Color defaults to Blue and Language to English, each within 20 characters.
            UDOTableField color = new UDOTableField();
            color.SetName("Color");
            color.SetDescription("Color");
            color.SetType(BoFieldTypes.db_Alpha);
            color.DefaultValue = "Blue";
            color.SetEditSize(20);
            fieldsCollection.Add(color);

            UDOTableField language = new UDOTableField();         
            language.SetName("Language");
            language.SetDescription("Language");
            language.SetType(BoFieldTypes.db_Alpha);
            language.DefaultValue = "English";
            language.SetEditSize(20);
            fieldsCollection.Add(language);
            
            // ScrKeyboard, WMSSwitchBtn, MngBoard and PdcSetEn are one-character alpha flags with
            // no default value. The later flags from ShowDatePick on default to N.
            UDOTableField scrKeyboard = new UDOTableField();
            scrKeyboard.SetName("ScrKeyboard");
            scrKeyboard.SetDescription("Show On-screen Keyboard");
            scrKeyboard.SetType(BoFieldTypes.db_Alpha);
            scrKeyboard.SetEditSize(1);
            fieldsCollection.Add(scrKeyboard);
            
            UDOTableField WmsSwitchBtn = new UDOTableField();
            WmsSwitchBtn.SetName("WMSSwitchBtn");
            WmsSwitchBtn.SetDescription("Show WMS Switch Button");
            WmsSwitchBtn.SetType(BoFieldTypes.db_Alpha);
            WmsSwitchBtn.SetEditSize(1);
            fieldsCollection.Add(WmsSwitchBtn);

            // DflSearch defaults to M but allows 20 characters, more than the single letter it
            // starts with.
            UDOTableField dflSearch = new UDOTableField();
            dflSearch.SetName("DflSearch");
            dflSearch.SetDescription("Default Search By");
            dflSearch.SetType(BoFieldTypes.db_Alpha);
            dflSearch.DefaultValue = "M";
            dflSearch.SetEditSize(20);
            fieldsCollection.Add(dflSearch);
            
            // RscCode holds up to 20 characters and has no default.
            UDOTableField rscCode = new UDOTableField();
            rscCode.SetName("RscCode");
            rscCode.SetDescription("Resource Code");
            rscCode.SetType(BoFieldTypes.db_Alpha);
            rscCode.SetEditSize(20);
            fieldsCollection.Add(rscCode);
            
            UDOTableField MngBoard = new UDOTableField();
            MngBoard.SetName("MngBoard");
            MngBoard.SetDescription("Management Board");
            MngBoard.SetType(BoFieldTypes.db_Alpha);
            MngBoard.SetEditSize(1);
            fieldsCollection.Add(MngBoard);
            
            UDOTableField pdcSetEn = new UDOTableField();
            pdcSetEn.SetName("PdcSetEn");
            pdcSetEn.SetDescription("PDC Form Settings Enable");
            pdcSetEn.SetType(BoFieldTypes.db_Alpha);
            pdcSetEn.SetEditSize(1);
            fieldsCollection.Add(pdcSetEn);
            
            // PdcSettings allows 250 characters and PdcDefView allows 254. Longer content goes to
            // the memo fields UserSettings and PDCMemo.
            UDOTableField pdcSettings = new UDOTableField();
            pdcSettings.SetName("PdcSettings");
            pdcSettings.SetDescription("PDC Settings");
            pdcSettings.SetType(BoFieldTypes.db_Alpha);
            pdcSettings.SetEditSize(250);
            fieldsCollection.Add(pdcSettings);

            // AutLftQty defaults to N but keeps a 20-character size, like Activity and ActType
            // below it.
            UDOTableField autLftQty = new UDOTableField();
            autLftQty.SetName("AutLftQty");
            autLftQty.SetDescription("Automatically use left quantity as picked");
            autLftQty.SetType(BoFieldTypes.db_Alpha);
            autLftQty.DefaultValue = "N";
            autLftQty.SetEditSize(20);
            fieldsCollection.Add(autLftQty);
            
            UDOTableField activity = new UDOTableField();
            activity.SetName("Activity");
            activity.SetDescription("Activity");
            activity.SetType(BoFieldTypes.db_Alpha);
            activity.SetEditSize(20);
            fieldsCollection.Add(activity);
            
            UDOTableField actType = new UDOTableField();
            actType.SetName("ActType");
            actType.SetDescription("Activity Type");
            actType.SetType(BoFieldTypes.db_Alpha);
            actType.SetEditSize(20);
            fieldsCollection.Add(actType);

            UDOTableField pdcDefView = new UDOTableField();
            pdcDefView.SetName("PdcDefView");
            pdcDefView.SetDescription("PDC Default View");
            pdcDefView.SetType(BoFieldTypes.db_Alpha);
            pdcDefView.SetEditSize(254);
            fieldsCollection.Add(pdcDefView);

            // No SetEditSize call is made for memo fields, here or for PDCMemo.
            UDOTableField userSettings = new UDOTableField();
            userSettings.SetName("UserSettings");
            userSettings.SetDescription("UserSettings");
            userSettings.SetType(BoFieldTypes.db_Memo);
            fieldsCollection.Add(userSettings);

            // The default is passed as the string "-1" because DefaultValue takes text, even
            // though the column itself is numeric.
            UDOTableField TaskListID = new UDOTableField();
            TaskListID.SetName("TaskListID");
            TaskListID.SetDescription("TaskListID");
            TaskListID.SetType(BoFieldTypes.db_Numeric);
            TaskListID.SetEditSize(11);
            TaskListID.DefaultValue = "-1";
            fieldsCollection.Add(TaskListID);

            // From here on the fields are declared with var, but the inferred type is still
            // UDOTableField.
            var ShowDatePick = new UDOTableField();
            ShowDatePick.SetName("ShowDatePick");
            ShowDatePick.SetDescription("ShowDatePick");
            ShowDatePick.SetType(BoFieldTypes.db_Alpha);
            ShowDatePick.SetEditSize(1);
            ShowDatePick.DefaultValue = "N";
            fieldsCollection.Add(ShowDatePick);

            // The three attachment columns share one pattern: one character, default N.
            var AttFromMOR = new UDOTableField();
            AttFromMOR.SetName("AttFromMOR");
            AttFromMOR.SetDescription("Attachment From MOR");
            AttFromMOR.SetType(BoFieldTypes.db_Alpha);
            AttFromMOR.SetEditSize(1);
            AttFromMOR.DefaultValue = "N";
            fieldsCollection.Add(AttFromMOR);

            var AttFromBOM = new UDOTableField();
            AttFromBOM.SetName("AttFromBOM");
            AttFromBOM.SetDescription("Attachment From BOM");
            AttFromBOM.SetType(BoFieldTypes.db_Alpha);
            AttFromBOM.SetEditSize(1);
            AttFromBOM.DefaultValue = "N";
            fieldsCollection.Add(AttFromBOM);

            var AttFromItD = new UDOTableField();
            AttFromItD.SetName("AttFromItD");
            AttFromItD.SetDescription("Attachment To Item Details");
            AttFromItD.SetType(BoFieldTypes.db_Alpha);
            AttFromItD.SetEditSize(1);
            AttFromItD.DefaultValue = "N";
            fieldsCollection.Add(AttFromItD);

            var PDCMemo = new UDOTableField();
            PDCMemo.SetName("PDCMemo");
            PDCMemo.SetDescription("PDCMemo");
            PDCMemo.SetType(BoFieldTypes.db_Memo);
            fieldsCollection.Add(PDCMemo);

            // PDCLocalizations is a 254-character text field with no default.
            var PDCLocalizations = new UDOTableField();
            PDCLocalizations.SetName("PDCLocalizations");
            PDCLocalizations.SetDescription("PDC Localizations");
            PDCLocalizations.SetType(BoFieldTypes.db_Alpha);
            PDCLocalizations.SetEditSize(254);
            fieldsCollection.Add(PDCLocalizations);

            // PDCSynchLines is a one-character flag that starts as N on new rows.
            UDOTableField synchLines = new UDOTableField();
            synchLines.SetName("PDCSynchLines");
            synchLines.SetDescription("Synchronize labour tile work time with master tile work time");
            synchLines.SetType(BoFieldTypes.db_Alpha);
            synchLines.SetEditSize(1);
            synchLines.DefaultValue = "N";
            fieldsCollection.Add(synchLines);

            // DelayClDialog is an 11-digit numeric column with no default; the schema doesn't fix
            // its unit.
            var delayClDialog = new UDOTableField();
            delayClDialog.SetName("DelayClDialog");
            delayClDialog.SetDescription("Delay time to close information window");
            delayClDialog.SetType(BoFieldTypes.db_Numeric);
            delayClDialog.SetEditSize(11);
            fieldsCollection.Add(delayClDialog);

            var ForceTare = new UDOTableField();
            ForceTare.SetName("PDCForceTare");
            ForceTare.SetDescription("Force tare between each weighing");
            ForceTare.SetType(BoFieldTypes.db_Alpha);
            ForceTare.SetEditSize(1);
            ForceTare.DefaultValue = "N";
            fieldsCollection.Add(ForceTare);

            var ShowAllTasks = new UDOTableField();
            ShowAllTasks.SetName("PDCShowAllTasks");
            ShowAllTasks.SetDescription("Show all tasks on employee panel in PDC");
            ShowAllTasks.SetType(BoFieldTypes.db_Alpha);
            ShowAllTasks.SetEditSize(1);
            ShowAllTasks.DefaultValue = "N";
            fieldsCollection.Add(ShowAllTasks);

            // PDC Receipt Mode
            var PDCReceiptMode = new UDOTableField();
            // PDCReceiptMode and PDCIssueMode default to A, and PDCWeightRangeMode defaults to B.
            // Each is one character wide, so every mode is stored as a single letter.
            PDCReceiptMode.SetName("PDCReceiptMode");
            PDCReceiptMode.SetDescription("PDCReceiptMode");
            PDCReceiptMode.SetType(BoFieldTypes.db_Alpha);
            PDCReceiptMode.SetEditSize(1);
            PDCReceiptMode.DefaultValue = "A";
            fieldsCollection.Add(PDCReceiptMode);

            // PDC Issue Mode
            var PDCIssueMode = new UDOTableField();
            PDCIssueMode.SetName("PDCIssueMode");
            PDCIssueMode.SetDescription("PDCIssueMode");
            PDCIssueMode.SetType(BoFieldTypes.db_Alpha);
            PDCIssueMode.SetEditSize(1);
            PDCIssueMode.DefaultValue = "A";
            fieldsCollection.Add(PDCIssueMode);

            // PDC Weight Range Mode
            var PDCWeightRangeMode = new UDOTableField();
            PDCWeightRangeMode.SetName("PDCWeightRangeMode");
            PDCWeightRangeMode.SetDescription("PDCWeightRangeMode");
            PDCWeightRangeMode.SetType(BoFieldTypes.db_Alpha);
            PDCWeightRangeMode.SetEditSize(1);
            PDCWeightRangeMode.DefaultValue = "B";
            fieldsCollection.Add(PDCWeightRangeMode);

            // PDCConfirmEveryWeight
            var PDCConfirmEveryWeight = new UDOTableField();
            // PDCConfirmEveryWeight is another one-character flag that starts as N.
            PDCConfirmEveryWeight.SetName("PDCConfirmEveryWeight");
            PDCConfirmEveryWeight.SetDescription("PDCConfirmEveryWeight");
            PDCConfirmEveryWeight.SetType(BoFieldTypes.db_Alpha);
            PDCConfirmEveryWeight.SetEditSize(1);
            PDCConfirmEveryWeight.DefaultValue = "N";
            fieldsCollection.Add(PDCConfirmEveryWeight);

            // DisRscOccupWrng
            var DisRscOccupWrng = new UDOTableField();
            // DisRscOccupWrng, PDCAirM, PDCDOb and PDCDfltWhsFromMO are further one-character
            // flags that all default to N.
            DisRscOccupWrng.SetName("DisRscOccupWrng");
            DisRscOccupWrng.SetDescription("Disable Resource Occupied Warning");
            DisRscOccupWrng.SetType(BoFieldTypes.db_Alpha);
            DisRscOccupWrng.SetEditSize(1);
            DisRscOccupWrng.DefaultValue = "N";
            fieldsCollection.Add(DisRscOccupWrng);

            // MultipleResourcesView
            var MultipleResView = new UDOTableField();
            // MultipleResourcesView is a 50-character text field with no default.
            MultipleResView.SetName("MultipleResourcesView");
            MultipleResView.SetDescription("Multiple resources view");
            MultipleResView.SetType(BoFieldTypes.db_Alpha);
            MultipleResView.SetEditSize(50);
            fieldsCollection.Add(MultipleResView);

            // PDCAirM
            var PDCAirM = new UDOTableField();
            PDCAirM.SetName("PDCAirM");
            PDCAirM.SetDescription("Allow multiple warehouses in PDC");
            PDCAirM.SetType(BoFieldTypes.db_Alpha);
            PDCAirM.SetEditSize(1);
            PDCAirM.DefaultValue = "N";
            fieldsCollection.Add(PDCAirM);

            // PDCDOb
            var PDCDOb = new UDOTableField();
            PDCDOb.SetName("PDCDOb");
            PDCDOb.SetDescription("Disable automatically loading operation binding items");
            PDCDOb.SetType(BoFieldTypes.db_Alpha);
            PDCDOb.SetEditSize(1);
            PDCDOb.DefaultValue = "N";
            fieldsCollection.Add(PDCDOb);

            // PDCDfltWhsFromMO
            var PDCDfltWhs = new UDOTableField();
            PDCDfltWhs.SetName("PDCDfltWhsFromMO");
            PDCDfltWhs.SetDescription("Get default Warehouse from Manufacturing Order");
            PDCDfltWhs.SetType(BoFieldTypes.db_Alpha);
            PDCDfltWhs.SetEditSize(1);
            PDCDfltWhs.DefaultValue = "N";
            fieldsCollection.Add(PDCDfltWhs);

            // Item Description Function
            var ItmDescFunc = new UDOTableField();
            // ItemDescriptionFunction and IssueReceiptFunction are 50-character text fields with
            // no default value.
            ItmDescFunc.SetName("ItemDescriptionFunction");
            ItmDescFunc.SetDescription("Item Description Function");
            ItmDescFunc.SetType(BoFieldTypes.db_Alpha);
            ItmDescFunc.SetEditSize(50);
            fieldsCollection.Add(ItmDescFunc);

            // Operation Issue Receipt Function
            var OperationIssueReceiptFunction = new UDOTableField();
            OperationIssueReceiptFunction.SetName("IssueReceiptFunction");
            OperationIssueReceiptFunction.SetDescription("Item Issue Receipt extra fields");
            OperationIssueReceiptFunction.SetType(BoFieldTypes.db_Alpha);
            OperationIssueReceiptFunction.SetEditSize(50);
            fieldsCollection.Add(OperationIssueReceiptFunction);

            // The list goes back to CreateUDOTable in the order the fields were added.
            return fieldsCollection;
        }


        private List<IUDOFindColumn> CreateFindColumnsCollection() {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();
            
            IUDOFindColumn column1 = new UDOFindColumn();
            // Code and Name are the table's built-in columns and take no prefix. Theme, Color and
            // Language are user fields, which the database stores with a U_ prefix. Their aliases
            // must therefore read U_Theme, U_Color and U_Language to match the names given to
            // SetName.
            column1.SetColumnAlias("Code");
            column1.SetColumnDescription("Code");
            findColumns.Add(column1);

            IUDOFindColumn column2 = new UDOFindColumn();
            column2.SetColumnAlias("Name");
            column2.SetColumnDescription("Name");
            findColumns.Add(column2);

            IUDOFindColumn column3 = new UDOFindColumn();
            column3.SetColumnAlias("U_Theme");
            column3.SetColumnDescription("Theme");
            findColumns.Add(column3);

            IUDOFindColumn column4 = new UDOFindColumn();
            column4.SetColumnAlias("U_Color");
            column4.SetColumnDescription("Color");
            findColumns.Add(column4);

            IUDOFindColumn column5 = new UDOFindColumn();
            column5.SetColumnAlias("U_Language");
            column5.SetColumnDescription("Language");
            findColumns.Add(column5);

            return findColumns;
        }

        /// <summary>
        /// Returns an empty list, so no unique keys are declared beyond the table's own Code.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection() {
            List<IUDOTableKey> keysCollection = new List<IUDOTableKey>();

            return keysCollection;
        }
    }
}
