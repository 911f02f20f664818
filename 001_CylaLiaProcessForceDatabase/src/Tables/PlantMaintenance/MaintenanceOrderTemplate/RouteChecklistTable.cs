/*
 * Defines the metadata for a user-defined lines table, one row per checklist entry. Each row holds
 * a sequence number, a checkpoint code, a coded check type, Y/N flags for required, done and
 * follow-up, free-text findings and remarks, and a maintenance order status and priority.
 * CreateUDOTable is where the parts meet: it calls CreateFieldsForTable for the column list and
 * CreateKeysCollection for the key list. It wraps both with the class's TableName,
 * TableDescription and ObjectCode in a UDOTable, then sets the capability flags on that object.
 * The class keeps no state of its own, and each call builds fresh lists.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    [TableInstall(2)]
    public partial class RouteChecklistTable : UDOManager
    {
        /// <summary>
        /// The connection goes straight to UDOManager. Nothing is built here; the table description
        /// only exists once CreateUDOTable runs.
        /// </summary>
        public RouteChecklistTable(IUIDIConnection connection) : base(connection)
        {
        }

        #region "Create Table will create table with metadata"

        /// <summary>
        /// The order of steps matters. The field and key lists must be complete before the UDOTable
        /// constructor receives them. The flags are then set on that same instance, and that
        /// instance is what gets returned.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // The list is built fresh on every call, so a second call to CreateUDOTable does not
            // add duplicate fields to an earlier list.
            List<IUDOField> fieldList = CreateFieldsForTable();

            // In the SAP Business One DI API, bott_MasterDataLines marks this as the lines table
            // of a master data object, not a standalone table.
            IUDOTable udoTable = new UDOTable(fieldList, TableName, TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            // The registered UDO name and the table name are the same value, so renaming TableName
            // also renames the registered object.
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            // Only logging and deletion are switched on. Find, archive, cancel, close, default
            // form and year transfer are all switched off.
            udoTable.CanFind = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            // This fixed archive name is different from the names used by RouteMaterialsTable and
            // RouteTasksTable, so each of the three tables has its own.
            udoTable.ArchiveTableName = "DORBEFEN_AMOT8";
            return udoTable;
        }

        /// <summary>
        /// Left empty, so this table registers no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds 21 fields in the order they are declared below, and that list order is the order
        /// handed to UDOTable. Every field goes through the same steps: create, name, describe, set
        /// the type, optionally set size, valid values and default, then add. A field that is
        /// configured but never added to fieldList does not reach the table.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldList = new List<IUDOField>();

            // The numeric fields here set no edit size, so they keep whatever size UDOTableField
            // gives by default.
            UDOTableField fSequence = new UDOTableField();
            fSequence.SetName("Sequence");
            fSequence.SetDescription("Sequence");
            fSequence.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            fieldList.Add(fSequence);

            UDOTableField fRouteTaskLineNum = new UDOTableField();
            fRouteTaskLineNum.SetName("RouteTaskLineNum");
            fRouteTaskLineNum.SetDescription("Route Task Line No.");
            fRouteTaskLineNum.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            fieldList.Add(fRouteTaskLineNum);

            UDOTableField fCheckCode = new UDOTableField();
            fCheckCode.SetName("CheckCode");
            fCheckCode.SetDescription("Checkpoint Code");
            fCheckCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fCheckCode.SetEditSize(100);
            fieldList.Add(fCheckCode);

            UDOTableField fCheckScope = new UDOTableField();
            fCheckScope.SetName("CheckScope");
            fCheckScope.SetDescription("Check Scope");
            fCheckScope.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fCheckScope.SetEditSize(250);
            fieldList.Add(fCheckScope);

            // The check type is chosen from six codes. In each ValidValuesMD.Add call, the first
            // argument is the stored code and the second is its description.
            UDOTableField fType = new UDOTableField();
            fType.SetName("Type");
            fType.SetDescription("Type");
            fType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fType.ValidValuesMD.Add("CI", "Checklist Item");
            fType.ValidValuesMD.Add("QS", "Question");
            fType.ValidValuesMD.Add("QN", "Quantitative");
            fType.ValidValuesMD.Add("QL", "Qualitative");
            fType.ValidValuesMD.Add("IN", "Inspection");
            fType.ValidValuesMD.Add("MR", "Meter Reading");
            // The edit size of 2 matches the two-letter codes, so a longer code would need a
            // larger size. The default "CI" is one of the listed codes, so a new row starts with a
            // valid type.
            fType.SetEditSize(2);
            fType.DefaultValue = "CI";
            fieldList.Add(fType);

            // RequiredEntry, Done and FollowUp follow one pattern: a one-character field limited
            // to Y or N, with default "N". A new row therefore starts with all three set to No.
            UDOTableField fRequiredEntry = new UDOTableField();
            fRequiredEntry.SetName("RequiredEntry");
            fRequiredEntry.SetDescription("Required Entry");
            fRequiredEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fRequiredEntry.ValidValuesMD.Add("Y", "Yes");
            fRequiredEntry.ValidValuesMD.Add("N", "No");
            fRequiredEntry.SetEditSize(1);
            fRequiredEntry.DefaultValue = "N";
            fieldList.Add(fRequiredEntry);

            UDOTableField fDone = new UDOTableField();
            fDone.SetName("Done");
            fDone.SetDescription("Done");
            fDone.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fDone.ValidValuesMD.Add("Y", "Yes");
            fDone.ValidValuesMD.Add("N", "No");
            fDone.SetEditSize(1);
            fDone.DefaultValue = "N";
            fieldList.Add(fDone);

            UDOTableField fMeterType = new UDOTableField();
            fMeterType.SetName("MeterType");
            fMeterType.SetDescription("Meter Type");
            fMeterType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fMeterType.SetEditSize(100);
            fieldList.Add(fMeterType);

            UDOTableField fFindings = new UDOTableField();
            fFindings.SetName("Findings");
            fFindings.SetDescription("Findings");
            fFindings.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fFindings.SetEditSize(100);
            fieldList.Add(fFindings);

            UDOTableField fMICode = new UDOTableField();
            fMICode.SetName("MICode");
            fMICode.SetDescription("Maintainable Item Code");
            fMICode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fMICode.SetEditSize(100);
            fieldList.Add(fMICode);

            UDOTableField fFollowUp = new UDOTableField();
            fFollowUp.SetName("FollowUp");
            fFollowUp.SetDescription("Follow-up");
            fFollowUp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fFollowUp.ValidValuesMD.Add("Y", "Yes");
            fFollowUp.ValidValuesMD.Add("N", "No");
            fFollowUp.SetEditSize(1);
            fFollowUp.DefaultValue = "N";
            fieldList.Add(fFollowUp);

            // Memo fields, like this one and Remarks, set no edit size, unlike the alpha fields.
            UDOTableField fMemoFollowUp = new UDOTableField();
            fMemoFollowUp.SetName("MemoFollowUp");
            fMemoFollowUp.SetDescription("Memo Follow Up");
            fMemoFollowUp.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            fieldList.Add(fMemoFollowUp);

            // The default is "H", but unlike the Y/N flags this field declares no valid values.
            // Only its size of 1 limits what it can hold, to a single character.
            UDOTableField fSourceFollowUp = new UDOTableField();
            fSourceFollowUp.SetName("SourceFollowUp");
            fSourceFollowUp.SetDescription("Source of Follow-up");
            fSourceFollowUp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fSourceFollowUp.SetEditSize(1);
            fSourceFollowUp.DefaultValue = "H";
            fieldList.Add(fSourceFollowUp);

            UDOTableField fRemarks = new UDOTableField();
            fRemarks.SetName("Remarks");
            fRemarks.SetDescription("Remarks");
            fRemarks.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            fieldList.Add(fRemarks);

            UDOTableField fAspect = new UDOTableField();
            fAspect.SetName("Aspect");
            fAspect.SetDescription("Aspect");
            fAspect.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fAspect.SetEditSize(100);
            fieldList.Add(fAspect);

            UDOTableField fAspectDescription = new UDOTableField();
            fAspectDescription.SetName("AspectDescription");
            fAspectDescription.SetDescription("Aspect Description");
            fAspectDescription.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fAspectDescription.SetEditSize(250);
            fieldList.Add(fAspectDescription);

            UDOTableField fPointType = new UDOTableField();
            fPointType.SetName("PointType");
            fPointType.SetDescription("Point Type");
            fPointType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fPointType.SetEditSize(100);
            fieldList.Add(fPointType);

            UDOTableField fPointTypeDescription = new UDOTableField();
            fPointTypeDescription.SetName("PointTypeDescription");
            fPointTypeDescription.SetDescription("Point Type Description");
            fPointTypeDescription.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fPointTypeDescription.SetEditSize(250);
            fieldList.Add(fPointTypeDescription);

            UDOTableField fTemplateMO = new UDOTableField();
            fTemplateMO.SetName("TemplateMO");
            fTemplateMO.SetDescription("Template MO");
            fTemplateMO.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fTemplateMO.SetEditSize(100);
            fieldList.Add(fTemplateMO);

            // There are ten two-letter status codes. The default is "WR", the second in the list,
            // not the first code "NO".
            UDOTableField fMainOrderStatus = new UDOTableField();
            fMainOrderStatus.SetName("MainOrderStatus");
            fMainOrderStatus.SetDescription("Maintenance Order Status");
            fMainOrderStatus.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fMainOrderStatus.ValidValuesMD.Add("NO", "NotSet");
            fMainOrderStatus.ValidValuesMD.Add("WR", "WorkRequest");
            fMainOrderStatus.ValidValuesMD.Add("NS", "NotScheduled");
            fMainOrderStatus.ValidValuesMD.Add("SC", "Scheduled");
            fMainOrderStatus.ValidValuesMD.Add("RL", "Released");
            fMainOrderStatus.ValidValuesMD.Add("ST", "Started");
            fMainOrderStatus.ValidValuesMD.Add("ON", "OnHold");
            fMainOrderStatus.ValidValuesMD.Add("FN", "Finished");
            fMainOrderStatus.ValidValuesMD.Add("CL", "Closed");
            fMainOrderStatus.ValidValuesMD.Add("CN", "Cancelled");
            // A size of 2 fits every status code listed above.
            fMainOrderStatus.SetEditSize(2);
            fMainOrderStatus.DefaultValue = "WR";
            fieldList.Add(fMainOrderStatus);

            // Priority is alpha text of up to 100 characters with default "L". It has no valid
            // values list, so the default is not checked against a set of codes.
            UDOTableField fMainOrderPriority = new UDOTableField();
            fMainOrderPriority.SetName("MainOrderPriority");
            fMainOrderPriority.SetDescription("Maintenance Order Priority");
            fMainOrderPriority.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fMainOrderPriority.SetEditSize(100);
            fMainOrderPriority.DefaultValue = "L";
            fieldList.Add(fMainOrderPriority);
            return fieldList;
        }

        /// <summary>
        /// Returns a new, empty list, so this table declares no keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
        #endregion
    }
}
