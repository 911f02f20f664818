/*
 * Defines a document-lines user table of adjustment reasons. Each row holds a numeric link to a
 * resource line, a reason type and code, a quantity and remarks.
 * OperationTimeRecordingAdjustmentTable lists it by class name as one of its children.
 * CreateUDOTable builds it from GetChildFields and adds no extra keys.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Database;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordingsAdjustment
{
    [TableInstall()]
    public partial class OperationTimeRecordingAdjReasonsTable: UDOManager
    {
        public OperationTimeRecordingAdjReasonsTable(IUIDIConnection connection) : base(connection)
        {
            
        }

        /// <summary>
        /// Uses the UDOTable constructor that takes no find columns or key list, so no index is
        /// added; logging of changes is switched on.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable result = new UDOTable(GetChildFields(),
                                            TableName,
                                            TableDescription,
                                            BoUTBTableType.bott_DocumentLines);
            // The registered code comes from UdoCode, while the registered name reuses TableName.
            result.RegisteredUDOCode = UdoCode;
            result.RegisteredUDOName = TableName;
            result.ArchiveTableName = ArchiveTableName;
            result.CanLog = BoYesNoEnum.tYES;
            return result;
        }
        
        protected override void SetChildTables()
        {
            
        }
        
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> result = new List<IUDOField>();

            // BaseLine is a numeric reference of up to 10 digits to the resource line that the
            // reason applies to.
            IUDOField baseLine = new UDOTableField();
            baseLine.SetName("BaseLine");
            baseLine.SetDescription("Resource Line");
            baseLine.SetType(BoFieldTypes.db_Numeric);
            baseLine.SetEditSize(10);
            result.Add(baseLine);
            
            IUDOField reasonTypeField = new UDOTableField();
            reasonTypeField.SetName("ReasonType");
            reasonTypeField.SetDescription("Reason Type");
            reasonTypeField.SetType(BoFieldTypes.db_Alpha);
            reasonTypeField.SetEditSize(20);
            result.Add(reasonTypeField);
            
            // ReasonType allows 20 characters and ReasonCode 30; both are free text with no link
            // defined here.
            IUDOField reasonCodeField = new UDOTableField();
            reasonCodeField.SetName("ReasonCode");
            reasonCodeField.SetDescription("Reason Code");
            reasonCodeField.SetType(BoFieldTypes.db_Alpha);
            reasonCodeField.SetEditSize(30);
            result.Add(reasonCodeField);
            
            // Qty is a float with the quantity subtype, so it can hold fractional amounts; Remarks
            // is a memo with no set length.
            IUDOField QtyField = new UDOTableField();
            QtyField.SetName("Qty");
            QtyField.SetDescription("Quantity");
            QtyField.SetType(BoFieldTypes.db_Float);
            QtyField.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(QtyField);
            
            IUDOField remarksField = new UDOTableField();
            remarksField.SetName("Remarks");
            remarksField.SetDescription("Remarks");
            remarksField.SetType(BoFieldTypes.db_Memo);
            result.Add(remarksField);

            return result;
        }
    }
}
