/*
 * Defines the columns and settings of a document-lines user table for the route checklist lines of
 * a maintenance order, using the same override pattern as MaterialsTable. CreateUDOTable gathers
 * twenty-five column definitions from CreateFieldsForTable and passes them, with an empty key
 * list, into a UDOTable. It then sets the registration name, the object code and the capability
 * flags before returning the table. Several columns restrict their values with ValidValuesMD code
 * lists and defaults, while the rest are free text, numbers or memos. No child tables are attached
 * and no keys are declared.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(2)]
    public partial class RouteChecklistTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager; no state is held here.
        /// </summary>
        public RouteChecklistTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// The fields are built first, because the UDOTable constructor takes them. The flags are
        /// set afterwards on the constructed object.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> lstFields;
            IUDOTable UDOTable;

            lstFields = CreateFieldsForTable();
            // Declared as document lines, with a key list that CreateKeysCollection always returns
            // empty.
            UDOTable = new UDOTable(lstFields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines, CreateKeysCollection());
            UDOTable.RegisteredUDOName = TableName;
            // ObjectCode ties this table to its registered UDO, while both the name and the table
            // name come from TableName.
            UDOTable.RegisteredUDOCode = ObjectCode;
            // These flags match MaterialsTable: only logging and deletion are enabled.
            UDOTable.CanLog = BoYesNoEnum.tYES;
            UDOTable.CanFind = BoYesNoEnum.tNO;
            UDOTable.CanArchive = BoYesNoEnum.tNO;
            UDOTable.CanCancel = BoYesNoEnum.tNO;
            UDOTable.CanDelete = BoYesNoEnum.tYES;
            UDOTable.CanClose = BoYesNoEnum.tNO;
            UDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            UDOTable.CanYearTransfer = BoYesNoEnum.tNO;
            UDOTable.ArchiveTableName = "DORBEFEN_AMTR10";

            return UDOTable;
        }

        /// <summary>
        /// No body, so this table gets no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a fresh list whose order is the column order: RouteTaskLineNum first,
        /// MainOrderDocument last, twenty-five fields in all. Each brace block scopes its own local
        /// named field.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> lstFields = new List<IUDOField>();

            {//RouteTaskLineNum
                // Numeric columns such as this one and Sequence set only the type, with no edit
                // size or subtype.
                UDOTableField field = new UDOTableField();
                field.SetName("RouteTaskLineNum");
                field.SetDescription("Route Task Line No.");
                field.SetType(BoFieldTypes.db_Numeric);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Sequence");
                field.SetDescription("Sequence");
                field.SetType(BoFieldTypes.db_Numeric);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("CheckCode");
                field.SetDescription("Checkpoint Code");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                // Free-text scope and description columns are 250 characters wide, while code
                // columns such as CheckCode are 100.
                UDOTableField field = new UDOTableField();
                field.SetName("CheckScope");
                field.SetDescription("Check Scope");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(250);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                // Six two-letter codes are allowed, so the edit size is 2. The default CI is the
                // first code listed. For example, a stored value of MR is shown as Meter Reading.
                field.SetName("Type");
                field.SetDescription("Type");
                field.SetType(BoFieldTypes.db_Alpha);
                field.ValidValuesMD.Add("CI", "Checklist Item");
                field.ValidValuesMD.Add("QS", "Question");
                field.ValidValuesMD.Add("QN", "Quantitative");
                field.ValidValuesMD.Add("QL", "Qualitative");
                field.ValidValuesMD.Add("IN", "Inspection");
                field.ValidValuesMD.Add("MR", "Meter Reading");
                field.SetEditSize(2);
                field.DefaultValue = "CI";

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                // RequiredEntry, Done and FollowUp follow the same Y/N pattern: one character, two
                // listed codes, default N.
                field.SetName("RequiredEntry");
                field.SetDescription("Required Entry");
                field.SetType(BoFieldTypes.db_Alpha);
                field.ValidValuesMD.Add("Y", "Yes");
                field.ValidValuesMD.Add("N", "No");
                field.SetEditSize(1);
                field.DefaultValue = "N";

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Done");
                field.SetDescription("Done");
                field.SetType(BoFieldTypes.db_Alpha);
                field.ValidValuesMD.Add("Y", "Yes");
                field.ValidValuesMD.Add("N", "No");
                field.SetEditSize(1);
                field.DefaultValue = "N";

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("MeterType");
                field.SetDescription("Meter Type");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("ReadingDocNo");
                field.SetDescription("Reading Document No.");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(50);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Findings");
                field.SetDescription("Findings");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                // MICode has the same name and 100-character width as the MICode column in
                // MaterialsTable.
                field.SetName("MICode");
                field.SetDescription("Maintainable Item Code");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("FollowUp");
                field.SetDescription("Follow-up");
                field.SetType(BoFieldTypes.db_Alpha);
                field.ValidValuesMD.Add("Y", "Yes");
                field.ValidValuesMD.Add("N", "No");
                field.SetEditSize(1);
                field.DefaultValue = "N";

                lstFields.Add(field);
            }

            {
                // Memo columns such as this one and Remarks set no edit size; the db_Memo type
                // holds longer text than the sized alpha columns.
                UDOTableField field = new UDOTableField();
                field.SetName("MemoFollowUp");
                field.SetDescription("Memo Follow Up");
                field.SetType(BoFieldTypes.db_Memo);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                // No valid values are listed, so any single character fits. The default H is not
                // checked against a list here.
                field.SetName("SourceFollowUp");
                field.SetDescription("Source of Follow-up");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(1);
                field.DefaultValue = "H";

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Remarks");
                field.SetDescription("Remarks");
                field.SetType(BoFieldTypes.db_Memo);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Aspect");
                field.SetDescription("Aspect");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                // Code columns such as Aspect and PointType are 100 characters, and each is paired
                // with a 250-character description column.
                field.SetName("AspectDescription");
                field.SetDescription("Aspect Description");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(250);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("PointType");
                field.SetDescription("Point Type");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("PointTypeDescription");
                field.SetDescription("Point Type Description");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(250);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("MethodCode");
                field.SetDescription("Method Code");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Condition");
                field.SetDescription("Condition");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("TemplateMO");
                field.SetDescription("Template MO");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                // Ten two-letter status codes are listed, and the edit size of 2 matches them. The
                // default WR is the second entry, not the first (NO). For example, a stored ST is
                // shown as Started.
                field.SetName("MainOrderStatus");
                field.SetDescription("Maintenance Order Status");
                field.SetType(BoFieldTypes.db_Alpha);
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
                field.DefaultValue = "WR";

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                // Priority has the default L but no valid value list. It allows up to 100
                // characters, so the one-letter default is just one possible value.
                field.SetName("MainOrderPriority");
                field.SetDescription("Maintenance Order Priority");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);
                field.DefaultValue = "L";

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                // A plain 100-character text column with no default or value list.
                field.SetName("MainOrderDocument");
                field.SetDescription("Maintenence Order Document");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }


            return lstFields;
        }

        /// <summary>
        /// Always returns an empty list, so no user-defined keys are created for this table.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }

    }
}
