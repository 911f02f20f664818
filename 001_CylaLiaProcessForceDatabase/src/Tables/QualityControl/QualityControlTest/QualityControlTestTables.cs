/*
 * Defines five document-line tables that sit under a quality control test: multiple test results,
 * defects, attachments, batches and serial numbers. Each class builds its table model in
 * CreateUDOTable from a freshly built field list. For defects, batches and serial numbers, it also
 * passes a unique index that pairs the test number with the row's identifying column. It then sets
 * the registered name and code, the archive table and logging on that model before returning it.
 * No class registers child tables of its own. The field and index builders keep no shared state,
 * so they can be called in any order and any number of times.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    [TableInstall]
    public partial class QualityControlTestMultipleTestResultsTable : UDOManager
    {
        public QualityControlTestMultipleTestResultsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// The field list is built first because the UDOTable constructor needs it. Registration
        /// and archive settings are assigned afterwards on the returned model. This table switches
        /// on both logging and archiving.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable model = new UDOTable(DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            model.RegisteredUDOName = TableName;
            model.RegisteredUDOCode = ObjectCode;
            model.ArchiveTableName = ArchiveTableName;
            model.CanLog = BoYesNoEnum.tYES;
            model.CanArchive = BoYesNoEnum.tYES;
            return model;
        }

        /// <summary>
        /// Adds nothing, so this line table has no child tables below it.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Each bare brace block gives iField its own scope, so the same variable name is reused
        /// for every field. Fields are added in the order written.
        /// </summary>
        private List<IUDOField> DefineChildFields()
        {
            List<IUDOField> lstFields = new List<IUDOField>();
            {
                var iField = new UDOTableField();
                iField.SetName("TestLineNo");
                iField.SetDescription("Test Line No.");
                // Numeric with edit size 10, holding a line number rather than a text key.
                iField.SetType(BoFieldTypes.db_Numeric);
                iField.SetEditSize(10);
                lstFields.Add(iField);
            }
            {
                var iField = new UDOTableField();
                iField.SetName("TestType");
                iField.SetDescription("Test Type");
                // A single character, so only one-letter type codes fit.
                iField.SetType(BoFieldTypes.db_Alpha);
                iField.SetEditSize(1);
                lstFields.Add(iField);
            }
            {
                var iField = new UDOTableField();
                iField.SetName("TestedValue");
                iField.SetDescription("Tested Value");
                // A floating value with the quantity subtype rather than a plain number or text.
                iField.SetType(BoFieldTypes.db_Float);
                iField.SetSubType(BoFldSubTypes.st_Quantity);
                lstFields.Add(iField);
            }
            {
                var iField = new UDOTableField();
                iField.SetName("TestedRefCode");
                iField.SetDescription("Tested Reference Code");
                iField.SetType(BoFieldTypes.db_Alpha);
                iField.SetEditSize(100);
                lstFields.Add(iField);
            }
            {
                var iField = new UDOTableField();
                iField.SetName("Date");
                iField.SetDescription("Date");
                iField.SetType(BoFieldTypes.db_Date);
                lstFields.Add(iField);
            }
            {
                var iField = new UDOTableField();
                iField.SetName("Time");
                iField.SetDescription("Time");
                // Time is a date-typed field with the time subtype, which is how the SDK models a
                // time of day. The day itself is kept separately in Date.
                iField.SetType(BoFieldTypes.db_Date);
                iField.SetSubType(BoFldSubTypes.st_Time);
                lstFields.Add(iField);
            }
            {
                var iField = new UDOTableField();
                iField.SetName("InsCode");
                iField.SetDescription("Inspector Code");
                iField.SetType(BoFieldTypes.db_Alpha);
                iField.SetEditSize(20);
                lstFields.Add(iField);
            }
            return lstFields;
        }
    }

    [TableInstall]
    public partial class QualityControlTestDefectsTable : UDOManager
    {
        public QualityControlTestDefectsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Unlike the results table, this passes an index list as the fifth constructor
            // argument and registers with UdoCode instead of ObjectCode. Only logging is switched
            // on, not archiving.
            IUDOTable model = new UDOTable(GetChildFields(), TableName, "QC Test: Defects", BoUTBTableType.bott_DocumentLines, GetIndexes());
            model.RegisteredUDOCode = UdoCode;
            model.RegisteredUDOName = TableName;
            model.ArchiveTableName = ArchiveTableName;
            model.CanLog = BoYesNoEnum.tYES;
            return model;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var lstFields = new List<IUDOField>();

            IUDOField qcTestNo = new UDOTableField();
            qcTestNo.SetName("QcTestNo");
            qcTestNo.SetDescription("Quality Control Test Number");
            qcTestNo.SetType(BoFieldTypes.db_Numeric);
            // Numeric, size 11; this column ties each defect row to its test and is the first
            // column of the unique index below.
            qcTestNo.SetEditSize(11);
            lstFields.Add(qcTestNo);

            IUDOField defCode = new UDOTableField();
            defCode.SetName("DefCode");
            defCode.SetDescription("Defect Code");
            defCode.SetType(BoFieldTypes.db_Alpha);
            defCode.SetEditSize(20);
            lstFields.Add(defCode);

            return lstFields;
        }

        /// <summary>
        /// The single unique index covers QcTestNo and DefCode. A defect code can therefore appear
        /// at most once per test: for example, a second row for test 5 with code "D1" is rejected
        /// while test 6 with "D1" is allowed.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            var lstIndexes = new List<IUDOTableKey>();

            {
                var index = new UDOTableKey("Index", TableName, new string[] { "QcTestNo", "DefCode" });
                index.Unique = BoYesNoEnum.tYES;
                lstIndexes.Add(index);
            }

            return lstIndexes;
        }
    }

    [TableInstall]
    public class QualityControlTestAttachmentsTable : UDOManager
    {
        public QualityControlTestAttachmentsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Table name and UDO code are the literal "DORBEFEN_QCT7" instead of TableName and
            // ObjectCode, so they must be changed here by hand if the naming scheme changes.
            IUDOTable model = new UDOTable(DefineChildFields(), "DORBEFEN_QCT7", TableDescription, BoUTBTableType.bott_DocumentLines);
            model.RegisteredUDOName = "DORBEFEN_QCT7";
            model.RegisteredUDOCode = "DORBEFEN_QCT7";
            model.ArchiveTableName = ArchiveTableName;
            model.CanLog = BoYesNoEnum.tYES;
            model.CanArchive = BoYesNoEnum.tYES;
            return model;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// FullPath keeps the whole location as a link, while Path and FileName keep its pieces as
        /// text of at most 250 and 254 characters.
        /// </summary>
        private List<IUDOField> DefineChildFields()
        {
            var fields = new List<IUDOField>();

            {
                IUDOField field = new UDOTableField();
                field.SetName("FullPath");
                field.SetDescription("Full Path");
                // A memo field, so a full path is not bound by the alpha size limits used for Path
                // and FileName.
                field.SetType(BoFieldTypes.db_Memo);
                field.SetSubType(BoFldSubTypes.st_Link);
                fields.Add(field);
            }
            {
                IUDOField field = new UDOTableField();
                field.SetName("Path");
                field.SetDescription("Path");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(250);
                fields.Add(field);
            }
            {
                IUDOField field = new UDOTableField();
                field.SetName("FileName");
                field.SetDescription("File Name");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(254);
                fields.Add(field);
            }
            {
                IUDOField field = new UDOTableField();
                field.SetName("AttDate");
                field.SetDescription("Attachment Date");
                field.SetType(BoFieldTypes.db_Date);
                fields.Add(field);
            }

            return fields;
        }
    }

    [TableInstall]
    public partial class QualityControlTestBatchesTable : UDOManager
    {
        public QualityControlTestBatchesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Follows the defects table: document lines, a unique index, UdoCode as registered
            // code, and logging only.
            IUDOTable model = new UDOTable(GetChildFields(), TableName, "QC Test: Batches", BoUTBTableType.bott_DocumentLines, GetIndexes());
            model.RegisteredUDOCode = UdoCode;
            model.RegisteredUDOName = TableName;
            model.ArchiveTableName = ArchiveTableName;
            model.CanLog = BoYesNoEnum.tYES;
            return model;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var lstFields = new List<IUDOField>();

            IUDOField qcTestNo = new UDOTableField();
            qcTestNo.SetName("QcTestNo");
            qcTestNo.SetDescription("Quality Control Test Number");
            qcTestNo.SetType(BoFieldTypes.db_Numeric);
            qcTestNo.SetEditSize(11);
            lstFields.Add(qcTestNo);

            IUDOField batch = new UDOTableField();
            batch.SetName("Batch");
            batch.SetDescription("Batch");
            batch.SetType(BoFieldTypes.db_Alpha);
            // Batch text is capped at 36 characters.
            batch.SetEditSize(36);
            lstFields.Add(batch);

            return lstFields;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            var lstIndexes = new List<IUDOTableKey>();

            {
                // Each batch may be listed only once per test number, mirroring the defect index.
                var index = new UDOTableKey("Index", TableName, new string[] { "QcTestNo", "Batch" });
                index.Unique = BoYesNoEnum.tYES;
                lstIndexes.Add(index);
            }

            return lstIndexes;
        }
    }

    [TableInstall]
    public partial class QualityControlTestSerialNumbersTable : UDOManager
    {
        public QualityControlTestSerialNumbersTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Same shape as the batches table, with its own index over the test number and system
            // number.
            IUDOTable model = new UDOTable(GetChildFields(), TableName, "QC Test: Serial Numbers", BoUTBTableType.bott_DocumentLines, GetIndexes());
            model.RegisteredUDOCode = UdoCode;
            model.RegisteredUDOName = TableName;
            model.ArchiveTableName = ArchiveTableName;
            model.CanLog = BoYesNoEnum.tYES;
            return model;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var lstFields = new List<IUDOField>();

            IUDOField qcTestNo = new UDOTableField();
            qcTestNo.SetName("QcTestNo");
            qcTestNo.SetDescription("Quality Control Test Number");
            qcTestNo.SetType(BoFieldTypes.db_Numeric);
            qcTestNo.SetEditSize(11);
            lstFields.Add(qcTestNo);

            IUDOField suppSerial = new UDOTableField();
            suppSerial.SetName("SuppSerial");
            suppSerial.SetDescription("Manufacturing Serial No.");
            suppSerial.SetType(BoFieldTypes.db_Alpha);
            // The manufacturer's serial and the internal serial are each up to 32 characters.
            // Neither is part of the unique index.
            suppSerial.SetEditSize(32);
            lstFields.Add(suppSerial);

            IUDOField internalSerialNumber = new UDOTableField();
            internalSerialNumber.SetName("IntrSerial");
            internalSerialNumber.SetDescription("Serial Number");
            internalSerialNumber.SetType(BoFieldTypes.db_Alpha);
            internalSerialNumber.SetEditSize(32);
            lstFields.Add(internalSerialNumber);

            IUDOField batch = new UDOTableField();
            // Stored under the name BatchId but described to users as Lot Number.
            batch.SetName("BatchId");
            batch.SetDescription("Lot Number");
            batch.SetType(BoFieldTypes.db_Alpha);
            batch.SetEditSize(32);
            lstFields.Add(batch);

            IUDOField sysNumber = new UDOTableField();
            sysNumber.SetName("SysNumber");
            sysNumber.SetDescription("System Number");
            sysNumber.SetType(BoFieldTypes.db_Numeric);
            sysNumber.SetEditSize(11);
            // Defaults to "0". Because the unique index uses this column, rows for the same test
            // that keep the default share one key, so only one of them can exist.
            sysNumber.DefaultValue = "0";
            lstFields.Add(sysNumber);

            IUDOField isSample = new UDOTableField();
            isSample.SetName("IsSample");
            isSample.SetDescription("Serial Number is an Sample");
            isSample.SetType(BoFieldTypes.db_Alpha);
            // Rows are marked as samples ("Y") unless another value is written.
            isSample.DefaultValue = "Y";
            isSample.SetEditSize(1);
            lstFields.Add(isSample);

            return lstFields;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            var lstIndexes = new List<IUDOTableKey>();

            {
                // Uniqueness rests on the system number rather than on the serial strings. Two
                // rows with equal IntrSerial text but different SysNumber values are therefore
                // both accepted for one test.
                var index = new UDOTableKey("Index", TableName, new string[] { "QcTestNo", "SysNumber" });
                index.Unique = BoYesNoEnum.tYES;
                lstIndexes.Add(index);
            }

            return lstIndexes;
        }
    }
}
