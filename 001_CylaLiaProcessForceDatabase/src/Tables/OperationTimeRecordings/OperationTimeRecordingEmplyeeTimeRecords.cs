/*
 * Describes the employee time-entry lines of an operation time recording as a document-lines user
 * table with seven user fields: a resource line number, an employee ID, start and end dates and
 * times, and a team code. CreateUDOTable wraps the list from GetChildFields in a UDOTable. It uses
 * the partial class's TableName, TableDescription, UdoCode and ArchiveTableName values and turns
 * logging on. SetChildTables adds nothing, so these lines have no nested tables of their own. The
 * header OperationTimeRecordingTable names this class as one of its child tables.
 */
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordings
{
    [TableInstall]
    public partial class OperationTimeRecordingEmplyeeTimeRecords : UDOManager
    {
        public OperationTimeRecordingEmplyeeTimeRecords(Core.Connection.IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// The table type is bott_DocumentLines rather than bott_Document, so it holds line rows
        /// that sit under a header document instead of standing on its own.
        /// </summary>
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

        /// <summary>
        /// Each field is built inside its own brace block, so the local name field can be reused
        /// for every entry.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            var result = new List<IUDOField>();
            {
              var field = new UDOTableField();
              field.SetName("BaseLine");
              field.SetDescription("Resource Line");
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
              // This is a numeric link to a resource line with edit size 10, set up the same way
              // as BaseLine in the reason lines.
              field.SetEditSize(10);
              result.Add(field);
            }
            {
              var field = new UDOTableField();
              field.SetName("EmplID");
              field.SetDescription("Employee ID");
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
              // No edit size is set here, unlike BaseLine, so this field keeps whatever size
              // UDOTableField starts with.
              result.Add(field);
            }
            {
              var field = new UDOTableField();
              field.SetName("DateFrom");
              field.SetDescription("Date from");
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
              result.Add(field);
            }
            {
              var field = new UDOTableField();
              field.SetName("TimeFrom");
              field.SetDescription("Time from:");
              // A time is stored as the date type with the st_Time subtype. Each moment is
              // therefore split across two fields: DateFrom plus TimeFrom for the start, and
              // DateTo plus TimeTo for the end.
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
              field.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time);
              result.Add(field);
            }
            {
              var field = new UDOTableField();
              field.SetName("DateTo");
              field.SetDescription("Date To");
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
              result.Add(field);
            }
            {
              var field = new UDOTableField();
              field.SetName("TimeTo");
              field.SetDescription("Time To");
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
              field.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time);
              result.Add(field);
            }
            {
              var field = new UDOTableField();
              field.SetName("TeamCode");
              field.SetDescription("Team Code");
              field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
              // This is a text field of up to 20 characters, with the st_None subtype set
              // explicitly.
              field.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
              field.SetEditSize(20);
              result.Add(field);
            }

            return result;
        }
    }
}
