/*
 * Declares a master-data user-defined object for work registrations. The object has a reference
 * number, a quantity-type work result and remarks. CreateUDOTable uses the five-argument UDOTable
 * constructor, so no keys are passed. It sets the same log, find and delete options as
 * WordbookTable but attaches no authorizations. Codes and names come from the UdoCode, TableName
 * and TableArchiveName properties. SetChildTables links two child tables by class name:
 * manufacturing orders and employees.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.WorkRegistration
{
    [TableInstall]
    public partial class WorkRegistrationTable : UDOManager
    {
        #region Constructors

        /// <summary>
        /// The connection parameter is named company here but is only forwarded to UDOManager.
        /// </summary>
        public WorkRegistrationTable(IUIDIConnection company)
            : base(company)
        {
        }

        #endregion

        #region Methods

        protected override IUDOTable CreateUDOTable()
        {
            // The description is the literal "Work Registration". No key list is given, so no
            // index is declared on the header.
            IUDOTable UDOTable = new UDOTable(
                                    this.GetHeaderFields(),
                                    this.GetFindColumns(),
                                    this.TableName,
                                    "Work Registration",
                                    BoUTBTableType.bott_MasterData);

            UDOTable.RegisteredUDOCode = this.UdoCode;
            UDOTable.RegisteredUDOName = this.TableName;
            UDOTable.ArchiveTableName = this.TableArchiveName;
            // Log, find and delete are on, while archive, cancel, close, year transfer and the
            // default form are off, matching WordbookTable. Authorizations are not set.
            UDOTable.CanLog = BoYesNoEnum.tYES;
            UDOTable.CanFind = BoYesNoEnum.tYES;
            UDOTable.CanArchive = BoYesNoEnum.tNO;
            UDOTable.CanCancel = BoYesNoEnum.tNO;
            UDOTable.CanDelete = BoYesNoEnum.tYES;
            UDOTable.CanClose = BoYesNoEnum.tNO;
            UDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            UDOTable.CanYearTransfer = BoYesNoEnum.tNO;

            return UDOTable;
        }

        protected override void SetChildTables()
        {
            // Both children are named as strings and must match their class names exactly.
            this.ChildTablesClasses.AddRange(new string[] { "WorkRegistrationManufacturingOrdersTable", "WorkRegistrationEmployeesTable" });
        }

        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> Fields = new List<IUDOField>();
            IUDOField field1 = new UDOTableField();
            field1.SetName("RefNo");
            field1.SetDescription("Reference No");
            field1.SetType(BoFieldTypes.db_Alpha);
            // RefNo is limited to 20 characters. WorkResult uses the quantity subtype and Remarks
            // is a memo with no size.
            field1.SetEditSize(20);
            Fields.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("WorkResult");
            field2.SetDescription("Work Result");
            field2.SetType(BoFieldTypes.db_Float);
            field2.SetSubType(BoFldSubTypes.st_Quantity);
            Fields.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("Remarks");
            field3.SetDescription("Remarks");
            field3.SetType(BoFieldTypes.db_Memo);
            Fields.Add(field3);

            return Fields;
        }

        /// <summary>
        /// Find columns are Code plus each of the three header fields under its U_-prefixed column
        /// name, including the memo Remarks.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> FindColumns = new List<IUDOFindColumn>();
            IUDOFindColumn col11 = new UDOFindColumn();
            col11.SetColumnAlias("Code");
            col11.SetColumnDescription("Code");
            FindColumns.Add(col11);

            IUDOFindColumn col12 = new UDOFindColumn();
            col12.SetColumnAlias("U_RefNo");
            col12.SetColumnDescription("Reference No");
            FindColumns.Add(col12);

            IUDOFindColumn col13 = new UDOFindColumn();
            col13.SetColumnAlias("U_WorkResult");
            col13.SetColumnDescription("Work Result");
            FindColumns.Add(col13);

            IUDOFindColumn col14 = new UDOFindColumn();
            col14.SetColumnAlias("U_Remarks");
            col14.SetColumnDescription("Remarks");
            FindColumns.Add(col14);

            return FindColumns;
        }

        #endregion
    }

}
