/*
 * Defines the header table of a master-data UDO through the SAP Business One DI API; its fields
 * describe checkpoints with type, item, meter, follow-up and order data. CreateUDOTable builds the
 * table from three lists: header fields from GetHeaderColumns, find-dialog columns from
 * GetFindColumns and an empty key list from GetHeaderKeys. It then sets the registration flags and
 * an authorization tree that holds one document-level entry. SetChildTables links two further
 * table classes by class-name string. Each find column alias names a header field with the U_
 * prefix that SAP adds to user fields, so the two lists must be changed together.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.TemplateCheckpoint
{
    [TableInstall()]
    public partial class TemplateCheckpointTable : UDOManager
    {
        public TemplateCheckpointTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> dac = new List<DocumentAuthorizationInfo>();
            // Document-level authorization under "DORBEFEN_PMSET", limited to this object's code. The
            // trailing array must hold ObjectCode, or the permission would govern a different
            // object.
            dac.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));

            // Unlike AttachmentsTable, this constructor also receives find columns, which back the
            // find dialog enabled by CanFind below.
            IUDOTable table = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetHeaderKeys());
            table.RegisteredUDOCode = ObjectCode;
            table.RegisteredUDOName = TableName;
            // Uses the ArchiveTableName member rather than a literal string.
            table.ArchiveTableName = ArchiveTableName;
            table.CanLog = BoYesNoEnum.tYES;
            // Find is enabled, matching the find columns passed to the constructor above.
            table.CanFind = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            // Deletion is allowed while cancel, close and archive are not, and CanLog keeps a
            // change history for records.
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            // With CanCreateDefaultForm off, SAP generates no default form for this object.
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // The permission tree is rooted at CT_ProcessForce with the single document-level
            // entry from dac beneath it. bou_FullReadNone offers the levels full, read only and
            // none.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, dac);
            return table;
        }

        protected override void SetChildTables()
        {
            // These are plain strings, so the compiler does not check them against the
            // FindingsTable and CheckPointValuesTable class names. Renaming either class requires
            // updating it here.
            ChildTablesClasses.AddRange(new string[] { "FindingsTable", "CheckPointValuesTable" });
        }

        /// <summary>
        /// Builds the header fields in the order they are added. Each field gets a name, a
        /// description and a type, and each alpha field also gets an edit size that caps its stored
        /// length.
        /// </summary>
        List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> result = new List<IUDOField>();

            UDOTableField field_CheckScope = new UDOTableField();
            field_CheckScope.SetName("CheckScope");
            field_CheckScope.SetDescription("Check Scope");
            field_CheckScope.SetType(BoFieldTypes.db_Alpha);
            field_CheckScope.SetEditSize(250);
            result.Add(field_CheckScope);

            UDOTableField field_Type = new UDOTableField();
            field_Type.SetName("Type");
            field_Type.SetDescription("Type");
            field_Type.SetType(BoFieldTypes.db_Alpha);
            // Restricts the column to six two-letter codes, which is why the edit size below is 2.
            // The default CI makes a new checkpoint a checklist item.
            field_Type.ValidValuesMD.Add("CI", "Checklist Item");
            field_Type.ValidValuesMD.Add("QS", "Question");
            field_Type.ValidValuesMD.Add("QN", "Quantitative");
            field_Type.ValidValuesMD.Add("QL", "Qualitative");
            field_Type.ValidValuesMD.Add("IN", "Inspection");
            field_Type.ValidValuesMD.Add("MR", "Meter Reading");
            field_Type.SetEditSize(2);
            field_Type.DefaultValue = "CI";
            result.Add(field_Type);

            // MIClass, MICategory and MICode are separate 100-character text fields, and nothing
            // here links them to another table.
            UDOTableField field_MIClass = new UDOTableField();
            field_MIClass.SetName("MIClass");
            field_MIClass.SetDescription("MI Class");
            field_MIClass.SetType(BoFieldTypes.db_Alpha);
            field_MIClass.SetEditSize(100);
            result.Add(field_MIClass);

            UDOTableField field_MICategory = new UDOTableField();
            field_MICategory.SetName("MICategory");
            field_MICategory.SetDescription("MI Category");
            field_MICategory.SetType(BoFieldTypes.db_Alpha);
            field_MICategory.SetEditSize(100);
            result.Add(field_MICategory);

            UDOTableField field_MICode = new UDOTableField();
            field_MICode.SetName("MICode");
            field_MICode.SetDescription("MI Code");
            field_MICode.SetType(BoFieldTypes.db_Alpha);
            field_MICode.SetEditSize(100);
            result.Add(field_MICode);

            UDOTableField field_MIName = new UDOTableField();
            field_MIName.SetName("MIName");
            field_MIName.SetDescription("MI Name");
            field_MIName.SetType(BoFieldTypes.db_Alpha);
            field_MIName.SetEditSize(250);
            result.Add(field_MIName);

            UDOTableField field_MeterType = new UDOTableField();
            field_MeterType.SetName("MeterType");
            field_MeterType.SetDescription("Meter Type");
            field_MeterType.SetType(BoFieldTypes.db_Alpha);
            field_MeterType.SetEditSize(100);
            result.Add(field_MeterType);

            UDOTableField field_Aspect = new UDOTableField();
            field_Aspect.SetName("Aspect");
            field_Aspect.SetDescription("Aspect");
            field_Aspect.SetType(BoFieldTypes.db_Alpha);
            field_Aspect.SetEditSize(100);
            result.Add(field_Aspect);

            UDOTableField field_AspectDescription = new UDOTableField();
            field_AspectDescription.SetName("AspectDescription");
            field_AspectDescription.SetDescription("Aspect Description");
            field_AspectDescription.SetType(BoFieldTypes.db_Alpha);
            field_AspectDescription.SetEditSize(250);
            result.Add(field_AspectDescription);

            UDOTableField field_PointType = new UDOTableField();
            field_PointType.SetName("PointType");
            field_PointType.SetDescription("Point Type");
            field_PointType.SetType(BoFieldTypes.db_Alpha);
            field_PointType.SetEditSize(100);
            result.Add(field_PointType);

            UDOTableField field_PointTypeDescription = new UDOTableField();
            field_PointTypeDescription.SetName("PointTypeDescription");
            field_PointTypeDescription.SetDescription("Point Type Description");
            field_PointTypeDescription.SetType(BoFieldTypes.db_Alpha);
            field_PointTypeDescription.SetEditSize(250);
            result.Add(field_PointTypeDescription);

            UDOTableField field_UoM = new UDOTableField();
            field_UoM.SetName("UoM");
            field_UoM.SetDescription("Unit of Measure");
            field_UoM.SetType(BoFieldTypes.db_Alpha);
            field_UoM.SetEditSize(20);
            result.Add(field_UoM);

            // A Y/N flag of size 1 that defaults to N. Done and FollowUp below follow the same
            // pattern.
            UDOTableField field_RequiredEntry = new UDOTableField();
            field_RequiredEntry.SetName("RequiredEntry");
            field_RequiredEntry.SetDescription("Required Entry");
            field_RequiredEntry.SetType(BoFieldTypes.db_Alpha);
            field_RequiredEntry.ValidValuesMD.Add("Y", "Yes");
            field_RequiredEntry.ValidValuesMD.Add("N", "No");
            field_RequiredEntry.SetEditSize(1);
            field_RequiredEntry.DefaultValue = "N";
            result.Add(field_RequiredEntry);

            UDOTableField field_CreateFP = new UDOTableField();
            // The stored field name is Done, whatever the variable is called, and the find column
            // U_Done refers to it.
            field_CreateFP.SetName("Done");
            field_CreateFP.SetDescription("Done");
            field_CreateFP.SetType(BoFieldTypes.db_Alpha);
            field_CreateFP.ValidValuesMD.Add("Y", "Yes");
            field_CreateFP.ValidValuesMD.Add("N", "No");
            field_CreateFP.SetEditSize(1);
            field_CreateFP.DefaultValue = "N";
            result.Add(field_CreateFP);

            UDOTableField field_FollowUp = new UDOTableField();
            field_FollowUp.SetName("FollowUp");
            field_FollowUp.SetDescription("Follow-up");
            field_FollowUp.SetType(BoFieldTypes.db_Alpha);
            field_FollowUp.ValidValuesMD.Add("Y", "Yes");
            field_FollowUp.ValidValuesMD.Add("N", "No");
            field_FollowUp.SetEditSize(1);
            field_FollowUp.DefaultValue = "N";
            result.Add(field_FollowUp);

            UDOTableField field_SourceFollowUp = new UDOTableField();
            field_SourceFollowUp.SetName("SourceFollowUp");
            field_SourceFollowUp.SetDescription("Source of Follow-up");
            field_SourceFollowUp.SetType(BoFieldTypes.db_Alpha);
            // No valid-values list is set, so any single character is accepted; new rows default
            // to H.
            field_SourceFollowUp.SetEditSize(1);
            field_SourceFollowUp.DefaultValue = "H";
            result.Add(field_SourceFollowUp);

            // Stores the template order as text of up to 100 characters, with no link to another
            // table declared here.
            UDOTableField field_TemplateMainOrder = new UDOTableField();
            field_TemplateMainOrder.SetName("TemplateMainOrder");
            field_TemplateMainOrder.SetDescription("Template Maintenance Order");
            field_TemplateMainOrder.SetType(BoFieldTypes.db_Alpha);
            field_TemplateMainOrder.SetEditSize(100);
            result.Add(field_TemplateMainOrder);

            UDOTableField  field_TemplateMainOrderStatus = new UDOTableField();
            field_TemplateMainOrderStatus.SetName("MainOrderStatus");
            field_TemplateMainOrderStatus.SetDescription("Maintenance Order Status");
            field_TemplateMainOrderStatus.SetType(BoFieldTypes.db_Alpha);
            // Ten two-letter status codes are allowed, and new rows default to WR. The edit size
            // is 100 although each code is two characters.
            field_TemplateMainOrderStatus.ValidValuesMD.Add("NO", "NotSet");
            field_TemplateMainOrderStatus.ValidValuesMD.Add("WR", "WorkRequest");
            field_TemplateMainOrderStatus.ValidValuesMD.Add("NS", "NotScheduled");
            field_TemplateMainOrderStatus.ValidValuesMD.Add("SC", "Scheduled");
            field_TemplateMainOrderStatus.ValidValuesMD.Add("RL", "Released");
            field_TemplateMainOrderStatus.ValidValuesMD.Add("ST", "Started");
            field_TemplateMainOrderStatus.ValidValuesMD.Add("ON", "OnHold");
            field_TemplateMainOrderStatus.ValidValuesMD.Add("FN", "Finished");
            field_TemplateMainOrderStatus.ValidValuesMD.Add("CL", "Closed");
            field_TemplateMainOrderStatus.ValidValuesMD.Add("CN", "Cancelled");
            field_TemplateMainOrderStatus.SetEditSize(100);
            field_TemplateMainOrderStatus.DefaultValue = "WR";
            result.Add(field_TemplateMainOrderStatus);

            // Unlike the status, the priority has no valid-values list and no default.
            UDOTableField field_TemplateMainOrderPriority = new UDOTableField();
            field_TemplateMainOrderPriority.SetName("MainOrderPriority");
            field_TemplateMainOrderPriority.SetDescription("Maintenance Order Priority");
            field_TemplateMainOrderPriority.SetType(BoFieldTypes.db_Alpha);
            field_TemplateMainOrderPriority.SetEditSize(100);
            result.Add(field_TemplateMainOrderPriority);

            // Memo fields take no edit size, and neither Memo nor Remarks appears among the find
            // columns.
            UDOTableField field_Memo = new UDOTableField();
            field_Memo.SetName("Memo");
            field_Memo.SetDescription("Memo");
            field_Memo.SetType(BoFieldTypes.db_Memo);
            result.Add(field_Memo);

            // Declared through the IUDOField interface, which exposes the same setters used on
            // UDOTableField elsewhere in this method.
            IUDOField field_MemoRemarks = new UDOTableField();
            field_MemoRemarks.SetName("Remarks");
            field_MemoRemarks.SetDescription("Remarks");
            field_MemoRemarks.SetType(BoFieldTypes.db_Memo);
            result.Add(field_MemoRemarks);

            return result;
        }

        /// <summary>
        /// Each column pairs a database alias with the caption shown in the find dialog. Code is
        /// the built-in key of master-data tables and has no U_ prefix. Every other alias must
        /// match a field from GetHeaderColumns with U_ in front, so renaming a field there requires
        /// updating its alias here.
        /// </summary>
        List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();

            UDOFindColumn findCol_Name = new UDOFindColumn();
            findCol_Name.SetColumnAlias("Code");
            findCol_Name.SetColumnDescription("Checkpoint Code");

            UDOFindColumn findCol_CheckScope = new UDOFindColumn();
            findCol_CheckScope.SetColumnAlias("U_CheckScope");
            findCol_CheckScope.SetColumnDescription("Check Scope");

            // Several variable names below differ from the field they select; only the alias
            // string decides which column is used.
            UDOFindColumn findCol_MIType = new UDOFindColumn();
            findCol_MIType.SetColumnAlias("U_Type");
            findCol_MIType.SetColumnDescription("Type");

            UDOFindColumn findCol_Operation = new UDOFindColumn();
            findCol_Operation.SetColumnAlias("U_MIClass");
            findCol_Operation.SetColumnDescription("MI Class");

            UDOFindColumn findCol_WorkCenter = new UDOFindColumn();
            findCol_WorkCenter.SetColumnAlias("U_MICategory");
            findCol_WorkCenter.SetColumnDescription("MI Category");

            UDOFindColumn findCol_Machine = new UDOFindColumn();
            findCol_Machine.SetColumnAlias("U_MICode");
            findCol_Machine.SetColumnDescription("MI Code");

            UDOFindColumn findCol_MeterType = new UDOFindColumn();
            findCol_MeterType.SetColumnAlias("U_MeterType");
            findCol_MeterType.SetColumnDescription("Meter Type");

            UDOFindColumn findCol_Aspect = new UDOFindColumn();
            findCol_Aspect.SetColumnAlias("U_Aspect");
            findCol_Aspect.SetColumnDescription("Aspect");

            UDOFindColumn findCol_RequiredEntry = new UDOFindColumn();
            findCol_RequiredEntry.SetColumnAlias("U_RequiredEntry");
            findCol_RequiredEntry.SetColumnDescription("Required Entry");

            UDOFindColumn findCol_NCCode = new UDOFindColumn();
            findCol_NCCode.SetColumnAlias("U_Done");
            findCol_NCCode.SetColumnDescription("Done");

            UDOFindColumn findCol_FollowUp = new UDOFindColumn();
            findCol_FollowUp.SetColumnAlias("U_FollowUp");
            findCol_FollowUp.SetColumnDescription("Follow-up");

            UDOFindColumn findCol_TempMO = new UDOFindColumn();
            findCol_TempMO.SetColumnAlias("U_TemplateMainOrder");
            findCol_TempMO.SetColumnDescription("Template MO");

            // The order of the list follows these Add calls, not the order in which the objects
            // were created above.
            result.Add(findCol_Name);
            result.Add(findCol_CheckScope);
            result.Add(findCol_MIType);
            result.Add(findCol_Operation);
            result.Add(findCol_WorkCenter);
            result.Add(findCol_Machine);
            result.Add(findCol_MeterType);
            result.Add(findCol_Aspect);
            result.Add(findCol_RequiredEntry);
            result.Add(findCol_NCCode);
            result.Add(findCol_FollowUp);
            result.Add(findCol_TempMO);
            return result;
        }

        /// <summary>
        /// Returns an empty list, so no user-defined index is declared on the header table and
        /// uniqueness rests on the Code key alone.
        /// </summary>
        List<IUDOTableKey> GetHeaderKeys()
        {
            List<IUDOTableKey> result = new List<IUDOTableKey>();

            return result;
        }
    }
}
