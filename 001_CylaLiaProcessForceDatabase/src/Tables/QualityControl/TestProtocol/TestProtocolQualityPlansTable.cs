/*
 * Declares a master-data-lines user table of quality-plan rows: a 50-character plan code, two
 * one-character fields named Active and UseFor, a from and to BP qualification code, a from and to
 * BP qualification rating, and memo remarks. DefineChildFields builds the fields in that order,
 * and CreateUDOTable wraps them in a UDOTable registered under the class's TableName and
 * ObjectCode, with ArchiveTableName set and logging and archiving enabled. SetChildTables adds no
 * nested tables, so each row is a flat line under its parent master-data record.
 */
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    [TableInstall]
    public partial class TestProtocolQualityPlansTable: UDOManager
    {
        public TestProtocolQualityPlansTable(IUIDIConnection connection):base(connection)
        {
        }
        protected override IUDOTable CreateUDOTable()
        {
            // The UDO is registered under the table's own name and flagged for logging and
            // archiving like the other test protocol line tables.
            return new UDOTable(DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tYES,
            };
        }
        protected override void SetChildTables()
        {
        }
        private List<IUDOField> DefineChildFields()
        {
            var childFields = new List<IUDOField>();


            var udoTableField = new UDOTableField();
            udoTableField.SetName("QualityPlanCode");
            udoTableField.SetDescription("Quality Plan Code");
            udoTableField.SetType(BoFieldTypes.db_Alpha);
            udoTableField.SetEditSize(50);
            childFields.Add(udoTableField);
            var active = new UDOTableField();
            active.SetName("Active");
            active.SetDescription("Is Active?");
            active.SetType(BoFieldTypes.db_Alpha);
            // Active and UseFor each hold a single character; no valid values are declared for
            // them in this class.
            active.SetEditSize(1);
            childFields.Add(active);

            var useFor = new UDOTableField();
            useFor.SetName("UseFor");
            useFor.SetDescription("Use For");
            useFor.SetType(BoFieldTypes.db_Alpha);
            useFor.SetEditSize(1);
            childFields.Add(useFor);
            // The BP qualification code and rating each form a range stored as two bound fields;
            // the codes are 50 characters, like the plan code, and nothing here checks that From
            // does not exceed To.
            var bpQualCodeFrom = new UDOTableField();
            bpQualCodeFrom.SetName("BPQualCodeFrom");
            bpQualCodeFrom.SetDescription("BP Qualification Code From");
            bpQualCodeFrom.SetType(BoFieldTypes.db_Alpha);
            bpQualCodeFrom.SetEditSize(50);
            childFields.Add(bpQualCodeFrom);
            var bpQualCodeTo = new UDOTableField();
            bpQualCodeTo.SetName("BPQualCodeTo");
            bpQualCodeTo.SetDescription("BP Qualification Code To");
            bpQualCodeTo.SetType(BoFieldTypes.db_Alpha);
            bpQualCodeTo.SetEditSize(50);
            childFields.Add(bpQualCodeTo);
            var bpQualRatingFrom = new UDOTableField();
            bpQualRatingFrom.SetName("BPQualRatingFrom");
            bpQualRatingFrom.SetDescription("BP Qualification Rating From");
            // No edit size is set for the rating fields, unlike the ten-digit Sequence fields in
            // the property tables.
            bpQualRatingFrom.SetType(BoFieldTypes.db_Numeric);
          
            childFields.Add(bpQualRatingFrom);
            var bpQualRatingTo = new UDOTableField();
            bpQualRatingTo.SetName("BPQualRatingTo");
            bpQualRatingTo.SetDescription("BP Qualification Rating To");
            bpQualRatingTo.SetType(BoFieldTypes.db_Numeric);
            childFields.Add(bpQualRatingTo);
            var remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            // Memo remarks take no edit size.
            remarks.SetType(BoFieldTypes.db_Memo);
            childFields.Add(remarks);


            return childFields;

        }
    }
}
