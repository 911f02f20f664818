/*
 * Describes the reason lines of an operation time recording as a document-lines user table. Each
 * line ties a resource line number to a reason type and code, a quantity and free remarks.
 * CreateUDOTable wraps the fields from GetChildFields in a UDOTable under the partial class's
 * name, description, object code and archive table name, with logging on, following the same
 * pattern as the employee time lines. SetChildTables is empty, so nothing is nested below these
 * lines.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordings
{
    [TableInstall]
    public partial class OperationTimeRecordingReasonsTable : UDOManager
    {
        public OperationTimeRecordingReasonsTable(Core.Connection.IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var result = new UDOTable(GetChildFields(),
                                       TableName,
                                       TableDescription,
                                       SAPbobsCOM.BoUTBTableType.bott_DocumentLines)
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = this.TableName,
                ArchiveTableName = ArchiveTableName,
                CanLog = SAPbobsCOM.BoYesNoEnum.tYES
            };

            return result;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var result = new List<IUDOField>();
            {
              var field = new UDOTableField();
              field.SetName("BaseLine");
              field.SetDescription("Resource Line");
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
              // This is a numeric resource line link with edit size 10, matching BaseLine in the
              // employee time lines.
              field.SetEditSize(10);
              result.Add(field);
            }
            {
              var field = new UDOTableField();
              field.SetName("ReasonType");
              field.SetDescription("Reason Type");
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
              // Reason type holds up to 20 characters, while the reason code below allows 30.
              field.SetEditSize(20);
              result.Add(field);
            }
            {
              var field = new UDOTableField();
              field.SetName("ReasonCode");
              field.SetDescription("Reason Code");
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
              field.SetEditSize(30);
              result.Add(field);
            }
            {
              var field = new UDOTableField();
              field.SetName("Qty");
              field.SetDescription("Quantity");
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
              // The value is a float with the st_Quantity subtype, so it holds a fractional
              // quantity rather than a whole count.
              field.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
              result.Add(field);
            }
            {
              var field = new UDOTableField();
              field.SetName("Remarks");
              field.SetDescription("Remarks");
              // The memo type is used for long free text, so no edit size is set.
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
              result.Add(field);
            }

            return result;
        }
    }
}
