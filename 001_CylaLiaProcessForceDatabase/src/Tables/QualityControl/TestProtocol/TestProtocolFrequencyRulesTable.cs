    /*
     * Defines three line tables for test protocols: frequency rules and two business-partner
     * relation tables. TestProtocolFrequencyRulesTable builds its own UDOTable from
     * DefineChildFields alone, with no find columns, keys or permission entry. The other two
     * classes inherit their full layout from BusinessPartnerRealtionsThirdLevelTable. They
     * override only the object code, table name, description, archive name and table type, so the
     * two differ only in these names.
     */
    namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
    {
        using System.Collections.Generic;
        using CylaLia.Core.Connection;
        using CylaLia.Core.DI.Setup.Attributes;
        using CylaLia.Core.DI.Setup.UDO.Model;
        using SAPbobsCOM;

        [TableInstall]
        public partial class TestProtocolFrequencyRulesTable : UDOManager
        {
            public TestProtocolFrequencyRulesTable(IUIDIConnection connection) : base(connection)
            {
            }

            protected override IUDOTable CreateUDOTable()
            {
                // This constructor takes no find columns or keys. The lines type means its rows
                // sit under a parent master-data record and are not searched on their own.
                IUDOTable udoTable = new UDOTable(DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines);
                udoTable.RegisteredUDOName = TableName;
                udoTable.RegisteredUDOCode = ObjectCode;
                udoTable.ArchiveTableName = ArchiveTableName;
                // Unlike the quality-control header tables, archiving is switched on here,
                // together with logging; no authorization is set.
                udoTable.CanLog = BoYesNoEnum.tYES;
                udoTable.CanArchive = BoYesNoEnum.tYES;
                return udoTable;
            }

            /// <summary>
            /// A lines table has no further child tables.
            /// </summary>
            protected override void SetChildTables()
            {
            }

            private List<IUDOField> DefineChildFields()
            {
                List<IUDOField> fields = new List<IUDOField>();

                IUDOField fRuleCode = new UDOTableField();
                fRuleCode.SetName("RuleCode");
                fRuleCode.SetDescription("Rule Code");
                fRuleCode.SetType(BoFieldTypes.db_Alpha);
                // Rule and counter scheme codes get 50 characters.
                fRuleCode.SetEditSize(50);
                fields.Add(fRuleCode);

                IUDOField fCounterSchemeCode = new UDOTableField();
                fCounterSchemeCode.SetName("CounterSchemeCode");
                fCounterSchemeCode.SetDescription("Counter Scheme Code");
                fCounterSchemeCode.SetType(BoFieldTypes.db_Alpha);
                fCounterSchemeCode.SetEditSize(50);
                fields.Add(fCounterSchemeCode);

                IUDOField fActive = new UDOTableField();
                fActive.SetName("Active");
                fActive.SetDescription("Is Active?");
                fActive.SetType(BoFieldTypes.db_Alpha);
                fActive.SetEditSize(1);
                // One-character flag; the values it accepts are not defined here.
                fields.Add(fActive);

                IUDOField fUseFor = new UDOTableField();
                fUseFor.SetName("UseFor");
                fUseFor.SetDescription("Use For");
                fUseFor.SetType(BoFieldTypes.db_Alpha);
                // Also a single character, so any choice stored here must fit in one letter.
                fUseFor.SetEditSize(1);
                fields.Add(fUseFor);

                IUDOField fBPQualCodeFrom = new UDOTableField();
                fBPQualCodeFrom.SetName("BPQualCodeFrom");
                fBPQualCodeFrom.SetDescription("BP Qualification Code From");
                fBPQualCodeFrom.SetType(BoFieldTypes.db_Alpha);
                fBPQualCodeFrom.SetEditSize(50);
                // BPQualCodeFrom and BPQualCodeTo form a pair of 50-character codes, one for each
                // end.
                fields.Add(fBPQualCodeFrom);

                IUDOField fBPQualCodeTo = new UDOTableField();
                fBPQualCodeTo.SetName("BPQualCodeTo");
                fBPQualCodeTo.SetDescription("BP Qualification Code To");
                fBPQualCodeTo.SetType(BoFieldTypes.db_Alpha);
                fBPQualCodeTo.SetEditSize(50);
                fields.Add(fBPQualCodeTo);

                IUDOField fBPQualRatingFrom = new UDOTableField();
                fBPQualRatingFrom.SetName("BPQualRatingFrom");
                fBPQualRatingFrom.SetDescription("BP Qualification Rating From");
                // The rating pair is numeric and has no edit size, unlike the code pair above.
                fBPQualRatingFrom.SetType(BoFieldTypes.db_Numeric);
                fields.Add(fBPQualRatingFrom);

                IUDOField fBPQualRatingTo = new UDOTableField();
                fBPQualRatingTo.SetName("BPQualRatingTo");
                fBPQualRatingTo.SetDescription("BP Qualification Rating To");
                fBPQualRatingTo.SetType(BoFieldTypes.db_Numeric);
                fields.Add(fBPQualRatingTo);

                UDOTableField fCounterValue = new UDOTableField();
                fCounterValue.SetName("CounterValue");
                fCounterValue.SetDescription("Counter Value");
                fCounterValue.SetType(BoFieldTypes.db_Float);
                // A float with the quantity subtype, so it is stored as a decimal quantity and not
                // as a whole number.
                fCounterValue.SetSubType(BoFldSubTypes.st_Quantity);
                fields.Add(fCounterValue);

                IUDOField fPenaltyQcTest = new UDOTableField();
                fPenaltyQcTest.SetName("PenaltyQcTest");
                fPenaltyQcTest.SetDescription("Penalty QC Test");
                fPenaltyQcTest.SetType(BoFieldTypes.db_Alpha);
                // PenaltyQcTest and CloseQcTests are one-character flags.
                fPenaltyQcTest.SetEditSize(1);
                fields.Add(fPenaltyQcTest);

                IUDOField fCloseQcTests = new UDOTableField();
                fCloseQcTests.SetName("CloseQcTests");
                fCloseQcTests.SetDescription("Close Qc Tests");
                fCloseQcTests.SetType(BoFieldTypes.db_Alpha);
                fCloseQcTests.SetEditSize(1);
                fields.Add(fCloseQcTests);

                UDOTableField fPenaltyCounterVal = new UDOTableField();
                fPenaltyCounterVal.SetName("PenaltyCounterVal");
                fPenaltyCounterVal.SetDescription("Penalty Counter Value");
                fPenaltyCounterVal.SetType(BoFieldTypes.db_Float);
                // Same float quantity type as CounterValue.
                fPenaltyCounterVal.SetSubType(BoFldSubTypes.st_Quantity);
                fields.Add(fPenaltyCounterVal);

                IUDOField fRemarks = new UDOTableField();
                fRemarks.SetName("Remarks");
                fRemarks.SetDescription("Remarks");
                // Free-text remarks, memo type without a size.
                fRemarks.SetType(BoFieldTypes.db_Memo);
                fields.Add(fRemarks);

                return fields;
            }
        }

        /// <summary>
        /// Adds nothing to the base layout; the overrides below only give it its own names and the
        /// lines type.
        /// </summary>
        [TableInstall]
        public class TestProtocolPropertiesBusinessPartnerRelationsTable : ProcessForce.Database.Tables.BusinessPartnerRelations.BusinessPartnerRealtionsThirdLevelTable
        {
            public TestProtocolPropertiesBusinessPartnerRelationsTable(IUIDIConnection connection) : base(connection)
            {
            }

            /// <summary>
            /// Each object code is the table name followed by "_CODE".
            /// </summary>
            protected override string ObjectCode => "DORBEFEN_TCL8_CODE";
            protected override string TableName => "DORBEFEN_TCL8";
            protected override string TableDescription => "Test Prot. Prop: BussPart";
            /// <summary>
            /// The archive table name must stay distinct from DORBEFEN_ATCL7 used by the item property
            /// variant.
            /// </summary>
            protected override string ArchiveTableName => "DORBEFEN_ATCL8";
            /// <summary>
            /// Overrides the table type so this table is a lines table.
            /// </summary>
            protected override BoUTBTableType BoUtbTableType => BoUTBTableType.bott_MasterDataLines;
        }

        /// <summary>
        /// The item-property twin of the class above, which uses number 7 where that class uses 8.
        /// </summary>
        [TableInstall]
        public class TestProtocolItemPropertyBusinessPartnerRelationsTable : ProcessForce.Database.Tables.BusinessPartnerRelations.BusinessPartnerRealtionsThirdLevelTable
        {
            public TestProtocolItemPropertyBusinessPartnerRelationsTable(IUIDIConnection connection) : base(connection)
            {
            }

            protected override string ObjectCode => "DORBEFEN_TCL7_CODE";
            protected override string TableName => "DORBEFEN_TCL7";
            protected override string TableDescription => "Test Prot. Item: BussPart";
            protected override string ArchiveTableName => "DORBEFEN_ATCL7";
            /// <summary>
            /// Also a lines table, like its twin.
            /// </summary>
            protected override BoUTBTableType BoUtbTableType => BoUTBTableType.bott_MasterDataLines;
        }
    }
