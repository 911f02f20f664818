/*
 * Declares the schema of a standalone user table with auto-incremented keys that records a
 * quantity against a manufacturing document and resource line. It also stores time type, reason,
 * source document, employee, remarks, version and tile information. CreateUDOTable joins the
 * header fields from CreateFieldsForHeaderTable with the single find column from
 * CreateFindColumnsCollection. It then sets the object flags: logging, find, archive, delete and
 * close are on, while cancel, default form and year transfer are off. The table declares no child
 * tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.GarveLio.Database.Tables.TaskQuantityRegistration
{
    [TableInstall]
    public partial class TaskQuantityRegistration : UDOManager
    {
        public TaskQuantityRegistration(IUIDIConnection connection) : base(connection)
        {
        }

        #region base methods

        protected override IUDOTable CreateUDOTable()
        {
            var headerFields = CreateFieldsForHeaderTable();
            var columns = CreateFindColumnsCollection();
            // bott_NoObjectAutoIncrement makes SAP Business One number each row itself, so none of
            // the fields below is a key.
            IUDOTable table = new UDOTable(headerFields, columns, TableName, TableDescription, BoUTBTableType.bott_NoObjectAutoIncrement);

            // Name and code come from two separate inherited members, TableName and ObjectCode, so
            // they need not match.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Unlike the other members, the archive table name is a hard-coded literal here.
            table.ArchiveTableName = "DORBEFEN_ATQY";

            return table;
        }

        protected override void SetChildTables()
        {
        }
        #endregion


        #region Fields

        /// <summary>
        /// Fields are added in a fixed order, and the resulting list is the only column definition
        /// the header table gets.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var headerFields = new List<IUDOField>();

            // A float with the quantity subtype uses the company's quantity decimal settings. Edit
            // size 11 is set explicitly.
            IUDOField quantity = new UDOTableField();
            quantity.SetName("Quantity");
            quantity.SetDescription("Quantity");
            quantity.SetType(BoFieldTypes.db_Float);
            quantity.SetSubType(BoFldSubTypes.st_Quantity);
            quantity.SetEditSize(11);
            headerFields.Add(quantity);
            
            // BaseEntry and BaseLine together point at one resource line within a manufacturing
            // document, both as 11-digit numerics.
            IUDOField baseEntry = new UDOTableField();
            baseEntry.SetName("BaseEntry");
            baseEntry.SetDescription("Manufacturing Doc Entry");
            baseEntry.SetType(BoFieldTypes.db_Numeric);
            baseEntry.SetEditSize(11);
            headerFields.Add(baseEntry);

            IUDOField baseLine = new UDOTableField();
            baseLine.SetName("BaseLine");
            baseLine.SetDescription("Base Resource Line");
            baseLine.SetType(BoFieldTypes.db_Numeric);
            baseLine.SetEditSize(11);
            headerFields.Add(baseLine);

            IUDOField type = new UDOTableField();
            type.SetName("Type");
            type.SetDescription("Time Type");
            type.SetType(BoFieldTypes.db_Alpha);
            type.SetEditSize(1);
            // Rows saved without a Type receive the default "R", and the column holds only one
            // character.
            type.DefaultValue = "R";
            headerFields.Add(type);

            IUDOField reasonCode = new UDOTableField();
            reasonCode.SetName("ReasonCode");
            reasonCode.SetDescription("ReasonCode");
            reasonCode.SetType(BoFieldTypes.db_Alpha);
            reasonCode.SetEditSize(50);
            headerFields.Add(reasonCode);

            IUDOField reasonType = new UDOTableField();
            reasonType.SetName("ReasonType");
            reasonType.SetDescription("ReasonType");
            reasonType.SetType(BoFieldTypes.db_Alpha);
            // ReasonType is capped at two characters, so longer codes will not fit.
            reasonType.SetEditSize(2);
            headerFields.Add(reasonType);

            // SourceType, SourceEntry and SourceLine form a second document reference, separate
            // from the base pair above.
            IUDOField sourceType = new UDOTableField();
            sourceType.SetName("SourceType");
            sourceType.SetDescription("Source Type");
            sourceType.SetType(BoFieldTypes.db_Alpha);
            sourceType.SetEditSize(20);
            headerFields.Add(sourceType);

            IUDOField sourceEntry = new UDOTableField();
            sourceEntry.SetName("SourceEntry");
            sourceEntry.SetDescription("Source Doc Entry");
            sourceEntry.SetType(BoFieldTypes.db_Numeric);
            sourceEntry.SetEditSize(11);
            headerFields.Add(sourceEntry);

            IUDOField sourceLine = new UDOTableField();
            sourceLine.SetName("SourceLine");
            sourceLine.SetDescription("Source Line Num");
            sourceLine.SetType(BoFieldTypes.db_Numeric);
            sourceLine.SetEditSize(11);
            headerFields.Add(sourceLine);

            IUDOField empId = new UDOTableField();
            empId.SetName("EmpID");
            empId.SetDescription("EmpID");
            empId.SetType(BoFieldTypes.db_Numeric);
            empId.SetEditSize(11);
            headerFields.Add(empId);

            IUDOField remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            // Remarks is a memo with no edit size, unlike every other text field here.
            remarks.SetType(BoFieldTypes.db_Memo);
            headerFields.Add(remarks);

            IUDOField pfVersion = new UDOTableField();
            pfVersion.SetName("PFVersion");
            pfVersion.SetDescription("Pf Version");
            pfVersion.SetType(BoFieldTypes.db_Alpha);
            pfVersion.SetEditSize(50);
            headerFields.Add(pfVersion);

            IUDOField pfDbVersion = new UDOTableField();
            pfDbVersion.SetName("PFDBVersion");
            pfDbVersion.SetDescription("PF DB Version");
            pfDbVersion.SetType(BoFieldTypes.db_Alpha);
            pfDbVersion.SetEditSize(50);
            headerFields.Add(pfDbVersion);

            IUDOField tileCode = new UDOTableField();
            tileCode.SetName("TileCode");
            tileCode.SetDescription("Tile code from PDC");
            tileCode.SetType(BoFieldTypes.db_Alpha);
            tileCode.SetEditSize(50);
            headerFields.Add(tileCode);

            IUDOField browseBy = new UDOTableField();
            browseBy.SetName("BrowseBy");
            browseBy.SetDescription("Browse By for Form");
            browseBy.SetType(BoFieldTypes.db_Alpha);
            browseBy.SetEditSize(55);
            headerFields.Add(browseBy);

            return headerFields;
        }
        #endregion
        #region FindColumns

        /// <summary>
        /// Only BaseEntry is searchable. The alias carries the "U_" prefix SAP Business One adds to
        /// user fields, so renaming the BaseEntry field means updating this alias too.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            var findColumnsCollection = new List<IUDOFindColumn>();
            
            IUDOFindColumn baseEntry = new UDOFindColumn();
            baseEntry.SetColumnAlias("U_BaseEntry");
            baseEntry.SetColumnDescription("Base Entry");
            findColumnsCollection.Add(baseEntry);
            return findColumnsCollection;
        }
        #endregion
    }
}
