/*
 * Defines the checklist lines table as a master-data-lines user-defined object. CreateUDOTable
 * takes the column list from CreateFieldsForTable and an empty key list, wraps them in a UDOTable
 * and switches on only logging and deletion. Each column is built on one reused variable, which is
 * assigned a fresh UDOTableField before the next column. That way the entries already added keep
 * their own settings. SetChildTables is empty because this table has no children.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Task
{
    [TableInstall(2)]
    public partial class ChecklistTable : UDOManager
    {
        #region .ctor
        public ChecklistTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        #endregion .ctor

        #region CreateUDOTable

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> lFields = CreateFieldsForTable();

            // The table name doubles as the registered object name, with ObjectCode as its code.
            // bott_MasterDataLines ties the rows to a master data header, so no find columns are
            // passed and CanFind stays tNO.
            IUDOTable tTable = new UDOTable(lFields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            tTable.RegisteredUDOName = TableName;
            tTable.RegisteredUDOCode = ObjectCode;
            tTable.CanLog = BoYesNoEnum.tYES;
            tTable.CanFind = BoYesNoEnum.tNO;
            tTable.CanArchive = BoYesNoEnum.tNO;
            tTable.CanCancel = BoYesNoEnum.tNO;
            tTable.CanDelete = BoYesNoEnum.tYES;
            tTable.CanClose = BoYesNoEnum.tNO;
            tTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            tTable.CanYearTransfer = BoYesNoEnum.tNO;

            tTable.ArchiveTableName = "DORBEFEN_ATSK1";

            return tTable;
        }

        protected override void SetChildTables()
        {
        }

        #region Create Fields Collection

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> lstFields = new List<IUDOField>();

            var field = new UDOTableField();
            field.SetName("Sequence");
            field.SetDescription("Sequence");
            // Sequence is numeric and nothing in this class fills it, so the row order value must
            // come from whatever writes the row.
            field.SetType(BoFieldTypes.db_Numeric);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("CheckCode");
            field.SetDescription("Checkpoint Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("CheckScope");
            field.SetDescription("Check Scope");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(250);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Type");
            field.SetDescription("Type");
            field.SetType(BoFieldTypes.db_Alpha);
            // These six two-letter codes are the only values the column accepts. The edit size of
            // 2 below matches their length, so any new code must also be two characters or it will
            // not fit.
            field.ValidValuesMD.Add("CI", "Checklist Item");
            field.ValidValuesMD.Add("QS", "Question");
            field.ValidValuesMD.Add("QN", "Quantitative");
            field.ValidValuesMD.Add("QL", "Qualitative");
            field.ValidValuesMD.Add("IN", "Inspection");
            field.ValidValuesMD.Add("MR", "Meter Reading");
            field.SetEditSize(2);
            // A new row starts as CI, the first code listed.
            field.DefaultValue = "CI";
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("RequiredEntry");
            field.SetDescription("Required Entry");
            field.SetType(BoFieldTypes.db_Alpha);
            // This is the Y/N flag pattern, repeated for Done and FollowUp: one character, valid
            // values Y and N, default N. A new row therefore starts as not required, not done and
            // without follow-up.
            field.ValidValuesMD.Add("Y", "Yes");
            field.ValidValuesMD.Add("N", "No");
            field.SetEditSize(1);
            field.DefaultValue = "N";
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Done");
            field.SetDescription("Done");
            field.SetType(BoFieldTypes.db_Alpha);
            field.ValidValuesMD.Add("Y", "Yes");
            field.ValidValuesMD.Add("N", "No");
            field.SetEditSize(1);
            field.DefaultValue = "N";
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("MeterType");
            field.SetDescription("Meter Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Findings");
            field.SetDescription("Findings");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("MICode");
            field.SetDescription("Maintainable Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("FollowUp");
            field.SetDescription("Follow-up");
            field.SetType(BoFieldTypes.db_Alpha);
            field.ValidValuesMD.Add("Y", "Yes");
            field.ValidValuesMD.Add("N", "No");
            field.SetEditSize(1);
            field.DefaultValue = "N";
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("MemoFollowUp");
            field.SetDescription("Memo Follow Up");
            // Memo columns such as MemoFollowUp and Remarks take no edit size, so their text is
            // not capped the way the Alpha columns are.
            field.SetType(BoFieldTypes.db_Memo);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("SourceFollowUp");
            field.SetDescription("Source of Follow-up");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            // Unlike the Y/N flags, SourceFollowUp has no valid-values list, so any single
            // character is accepted. New rows start with H.
            field.DefaultValue = "H";
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Aspect");
            field.SetDescription("Aspect");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("AspectDescription");
            field.SetDescription("Aspect Description");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(250);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("PointType");
            field.SetDescription("Point Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("PointTypeDescription");
            field.SetDescription("Point Type Description");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(250);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("TemplateMainOrder");
            field.SetDescription("Template Maintenance Order");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("MainOrderStatus");
            field.SetDescription("Maintenance Order Status");
            field.SetType(BoFieldTypes.db_Alpha);
            // There are ten two-letter status codes, and the edit size of 2 below fits all of
            // them.
            field.ValidValuesMD.Add("NO", "NotSet");
            field.ValidValuesMD.Add("WR", "WorkRequest");
            field.ValidValuesMD.Add("NS", "NotScheduled");
            field.ValidValuesMD.Add("SC", "Scheduled");
            field.ValidValuesMD.Add("RL", "Released");
            field.ValidValuesMD.Add("ST", "Started");
            field.ValidValuesMD.Add("ON", "OnHold");
            field.ValidValuesMD.Add("FN", "Finished");
            field.ValidValuesMD.Add("CL", "Closed");
            field.ValidValuesMD.Add("CN", "Cancelled");
            field.SetEditSize(2);
            // The default is WR rather than NO, the first listed code, so a new row starts at
            // WorkRequest instead of NotSet.
            field.DefaultValue = "WR";
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("MainOrderPriority");
            field.SetDescription("Maintenance Order Priority");
            field.SetType(BoFieldTypes.db_Alpha);
            // Priority has no valid-values list and allows 100 characters even though its default
            // is the one-letter L. Nothing here limits which priority text is stored.
            field.SetEditSize(100);
            field.DefaultValue = "L";

            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("UpdatedBy");
            field.SetDescription("Updated by");
            field.SetType(BoFieldTypes.db_Alpha);
            // UpdatedBy and UpdateDate are plain columns. Nothing in this class sets them, so they
            // stay empty until a writer fills them.
            field.SetEditSize(50);

            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("UpdateDate");
            field.SetDescription("Update Date");
            field.SetType(BoFieldTypes.db_Date);

            lstFields.Add(field);

            return lstFields;
        }

        #endregion Create Fields Collection

        #region # Create Keys Collection

        private List<IUDOTableKey> CreateKeysCollection()
        {
            // The list stays empty, so no user-defined unique key is registered and duplicate
            // CheckCode values are not rejected by a key.
            List<IUDOTableKey> lstKeys = new List<IUDOTableKey>();

            return lstKeys;
        }
        #endregion Create Keys Collection

        #endregion CreateUDOTable
    }
}
