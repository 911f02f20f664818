/*
 * Registers the quality plan as a master-data object that can be searched, logged, archived,
 * deleted and closed. CreateUDOTable combines three inputs into one model: the user fields from
 * GetFields, the search grid from GetFindColumns and the key list from CreateKeysCollection. It
 * then sets registration and capability flags and attaches an authorization entry for the object
 * code. SetChildTables names the plan's lines table as its child. The builder methods create new
 * lists on each call, so their order only matters inside CreateUDOTable, where all three must
 * exist before the model is constructed.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityPlan
{
    [TableInstall]
    internal partial class QualityPlanTable : UDOManager
    {
        public QualityPlanTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // One authorization entry is built for ObjectCode. It is grouped under the
            // AuthorizationUDO assigned just before the model is returned.
            var authorizations = new List<DocumentAuthorizationInfo>();
            authorizations.Add(new DocumentAuthorizationInfo(TableName, "Quality Plan", "DORBEFEN_QCONTR", BoUPTOptions.bou_FullReadNone, 4, new[] { ObjectCode }));

            var udoFields = this.GetFields();
            var findColumns = this.GetFindColumns();
            // Master data rather than document lines. Passing find columns here is what gives the
            // CanFind flag below something to search.
            IUDOTable model = new UDOTable(udoFields, findColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());
            model.RegisteredUDOCode = ObjectCode;
            model.RegisteredUDOName = TableName;
            model.ArchiveTableName = ArchiveTableName;
            model.CanLog = BoYesNoEnum.tYES;
            model.CanFind = BoYesNoEnum.tYES;
            model.CanArchive = BoYesNoEnum.tYES;
            // Cancel, a generated default form and year transfer are off; delete and close are on.
            model.CanCancel = BoYesNoEnum.tNO;
            model.CanDelete = BoYesNoEnum.tYES;
            model.CanClose = BoYesNoEnum.tYES;
            model.CanCreateDefaultForm = BoYesNoEnum.tNO;
            model.CanYearTransfer = BoYesNoEnum.tNO;
            model.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations);
            return model;
        }

        protected override void SetChildTables()
        {
            // The child is named by a string, so this text must be kept equal to the lines table's
            // class name.
            this.ChildTablesClasses.AddRange(new[] { "QualityPlanLinesTable" });
        }

        private List<IUDOField> GetFields()
        {
            var result = new List<IUDOField>();
            var typeField = new UDOTableField();
            typeField.SetName("Type");
            typeField.SetDescription("Type");
            typeField.SetType(BoFieldTypes.db_Alpha);
            typeField.SetEditSize(1);
            // Only "S" is listed as a valid value and it is also the default, so new plans start
            // as Single.
            typeField.ValidValuesMD.Add("S", "Single");
            typeField.DefaultValue = "S";
            result.Add(typeField);

            var severityTypeField = new UDOTableField();
            severityTypeField.SetName("SeverityType");
            severityTypeField.SetDescription("Severity Type");
            severityTypeField.SetType(BoFieldTypes.db_Alpha);
            severityTypeField.SetEditSize(1);
            // Three one-letter severity codes are allowed, with "N" (Normal) as the default.
            severityTypeField.ValidValuesMD.Add("N", "Normal");
            severityTypeField.ValidValuesMD.Add("R", "Reduced");
            severityTypeField.ValidValuesMD.Add("T", "Tightened");
            severityTypeField.DefaultValue = "N";
            result.Add(severityTypeField);

            var samplingTableField = new UDOTableField();
            samplingTableField.SetName("SamplingTable");
            samplingTableField.SetDescription("Sampling Table");
            samplingTableField.SetType(BoFieldTypes.db_Alpha);
            // SamplingTable, InspectionLevel and AcceptanceQualityLimit are all 50-character text,
            // not numbers, so any comparison on them is textual.
            samplingTableField.SetEditSize(50);
            result.Add(samplingTableField);
            
            var inspectionLevelField = new UDOTableField();
            inspectionLevelField.SetName("InspectionLevel");
            inspectionLevelField.SetDescription("Inspection Level");
            inspectionLevelField.SetType(BoFieldTypes.db_Alpha);
            inspectionLevelField.SetEditSize(50);
            result.Add(inspectionLevelField);

            var aqlField = new UDOTableField();
            aqlField.SetName("AcceptanceQualityLimit");
            aqlField.SetDescription("Acceptance Quality Limit");
            aqlField.SetType(BoFieldTypes.db_Alpha);
            aqlField.SetEditSize(50);
            result.Add(aqlField);

            var acReObligatoryField = new UDOTableField();
            acReObligatoryField.SetName("AcReObligatory");
            acReObligatoryField.SetDescription("Ac, Re Obligatory");
            acReObligatoryField.SetType(BoFieldTypes.db_Alpha);
            acReObligatoryField.SetEditSize(1);
            // A one-character flag that defaults to "N". Unlike Type and SeverityType, it has no
            // valid-values list.
            acReObligatoryField.DefaultValue = "N";
            result.Add(acReObligatoryField);

            var remarksField = new UDOTableField();
            remarksField.SetName("Remarks");
            remarksField.SetDescription("Remarks");
            // Remarks is a memo and, unlike the other user fields, gets no find column.
            remarksField.SetType(BoFieldTypes.db_Memo);
            result.Add(remarksField);

            return result;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            var result = new List<IUDOFindColumn>();

            // Code and Name are the built-in master-data columns and keep their plain names. User
            // fields are searched by the "U_" prefix plus their field name, so "SeverityType"
            // becomes "U_SeverityType"; a renamed field needs its alias changed too.
            var codeColumn = new UDOFindColumn();
            codeColumn.SetColumnAlias("Code");
            codeColumn.SetColumnDescription("Code");
            result.Add(codeColumn);

            var nameColumn = new UDOFindColumn();
            nameColumn.SetColumnAlias("Name");
            nameColumn.SetColumnDescription("Name");
            result.Add(nameColumn);

            var typeColumn = new UDOFindColumn();
            typeColumn.SetColumnAlias("U_Type");
            typeColumn.SetColumnDescription("Type");
            result.Add(typeColumn);

            var severityTypeColumn = new UDOFindColumn();
            severityTypeColumn.SetColumnAlias("U_SeverityType");
            severityTypeColumn.SetColumnDescription("Severity Type");
            result.Add(severityTypeColumn);

            var samplingTableColumn = new UDOFindColumn();
            samplingTableColumn.SetColumnAlias("U_SamplingTable");
            samplingTableColumn.SetColumnDescription("Sampling Table");
            result.Add(samplingTableColumn);

            var inspectionLevelColumn = new UDOFindColumn();
            inspectionLevelColumn.SetColumnAlias("U_InspectionLevel");
            inspectionLevelColumn.SetColumnDescription("Inspection Level");
            result.Add(inspectionLevelColumn);

            var aqlColumn = new UDOFindColumn();
            aqlColumn.SetColumnAlias("U_AcceptanceQualityLimit");
            aqlColumn.SetColumnDescription("Acceptance Quality Limit");
            result.Add(aqlColumn);

            var acReObligatoryColumn = new UDOFindColumn();
            acReObligatoryColumn.SetColumnAlias("U_AcReObligatory");
            acReObligatoryColumn.SetColumnDescription("Ac Re Obligatory");
            result.Add(acReObligatoryColumn);

            return result;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            // Returns an empty list, so the model gets no extra indexes.
            var list = new List<IUDOTableKey>();
            
            return list;
        }

    }
}
