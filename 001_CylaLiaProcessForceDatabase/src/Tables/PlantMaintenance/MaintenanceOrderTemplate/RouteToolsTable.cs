/*
 * Defines the columns of a user-defined master-data-lines table for SAP Business One and hands the
 * definition to the UDOManager base class for installation. CreateUDOTable builds the field list
 * and an empty key list, wraps them in a UDOTable of type bott_MasterDataLines named by the
 * class's TableName and TableDescription, and registers it under TableName and ObjectCode.
 * SetChildTables is empty, so no child tables are attached. After a leading TemplateLineNo column,
 * the columns repeat those of ToolsTable with the same names, types and sizes. Changing a column
 * in only one of the two tables makes their layouts diverge.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    [TableInstall(2)]
    public partial class RouteToolsTable : UDOManager
    {
        public RouteToolsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// bott_MasterDataLines makes this a line table for a master data object rather than for a
        /// document. That table type is the one structural difference in the definition from
        /// ToolsTable.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> Fields = CreateFieldsForTable();
            IUDOTable table = new UDOTable(Fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            // The UDO name reuses TableName, so the table and its registered object always carry
            // the same identifier.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            // Change logging and deletion are on and every other service flag is off. As a result
            // the object gets no find support, archiving, cancel, close, default form or year
            // transfer.
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archive rows go to DORBEFEN_AMOT10; renaming it would leave any existing archive data
            // under the old name.
            table.ArchiveTableName = "DORBEFEN_AMOT10";

            return table;
        }

        /// <summary>
        /// Overrides the base hook with no body, so this table declares no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Fields are created in the order they are added to Result. TemplateLineNo comes first and
        /// is the only column that ToolsTable lacks.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> Result = new List<IUDOField>();
            // TemplateLineNo is Numeric like Duration, but no edit size is set on it. Its size is
            // therefore whatever UDOTableField uses when SetEditSize is not called.
            UDOTableField TemplateLineNo = new UDOTableField();
            TemplateLineNo.SetName("TemplateLineNo");
            TemplateLineNo.SetDescription("Template Line No.");
            TemplateLineNo.SetType(BoFieldTypes.db_Numeric);
            Result.Add(TemplateLineNo);

            // Alpha edit sizes are maximum lengths in characters: ItemCode 50, ItemName 200,
            // MICode 100, SerialNo 32, WhsCode 20 and IssueType 15.
            UDOTableField ItemCode = new UDOTableField();
            ItemCode.SetName("ItemCode");
            ItemCode.SetDescription("Item Code");
            ItemCode.SetType(BoFieldTypes.db_Alpha);
            ItemCode.SetEditSize(50);
            Result.Add(ItemCode);

            UDOTableField ItemName = new UDOTableField();
            ItemName.SetName("ItemName");
            ItemName.SetDescription("Item Name");
            ItemName.SetType(BoFieldTypes.db_Alpha);
            ItemName.SetEditSize(200);
            Result.Add(ItemName);

            UDOTableField RevisionCode = new UDOTableField();
            RevisionCode.SetName("RevisionCode");
            RevisionCode.SetDescription("Revision Code");
            RevisionCode.SetType(BoFieldTypes.db_Alpha);
            RevisionCode.SetEditSize(50);
            Result.Add(RevisionCode);

            UDOTableField MICode = new UDOTableField();
            MICode.SetName("MICode");
            MICode.SetDescription("MI Code");
            MICode.SetType(BoFieldTypes.db_Alpha);
            MICode.SetEditSize(100);
            Result.Add(MICode);

            UDOTableField MIName = new UDOTableField();
            MIName.SetName("MIName");
            MIName.SetDescription("MI Name");
            MIName.SetType(BoFieldTypes.db_Alpha);
            MIName.SetEditSize(200);
            Result.Add(MIName);

            UDOTableField SerialNo = new UDOTableField();
            SerialNo.SetName("SerialNo");
            SerialNo.SetDescription("Serial No.");
            SerialNo.SetType(BoFieldTypes.db_Alpha);
            SerialNo.SetEditSize(32);
            Result.Add(SerialNo);

            UDOTableField EquipmentCard = new UDOTableField();
            EquipmentCard.SetName("EquipmentCard");
            EquipmentCard.SetDescription("Equipment Card/Serial No.");
            EquipmentCard.SetType(BoFieldTypes.db_Alpha);
            EquipmentCard.SetEditSize(100);
            Result.Add(EquipmentCard);

            UDOTableField Description = new UDOTableField();
            Description.SetName("Description");
            Description.SetDescription("Description");
            Description.SetType(BoFieldTypes.db_Alpha);
            Description.SetEditSize(200);
            Result.Add(Description);

            // The Float subtypes choose which decimal precision setting applies: quantity
            // precision for Quantity, and measurement precision for Hours and TotalHours.
            UDOTableField Quantity = new UDOTableField();
            Quantity.SetName("Quantity");
            Quantity.SetDescription("Quantity");
            Quantity.SetType(BoFieldTypes.db_Float);
            Quantity.SetSubType(BoFldSubTypes.st_Quantity);
            Result.Add(Quantity);

            UDOTableField UoM = new UDOTableField();
            UoM.SetName("UoM");
            UoM.SetDescription("Unit of Measure");
            UoM.SetType(BoFieldTypes.db_Alpha);
            UoM.SetEditSize(50);
            Result.Add(UoM);

            UDOTableField WhsCode = new UDOTableField();
            WhsCode.SetName("WhsCode");
            WhsCode.SetDescription("Warehouse Code");
            WhsCode.SetType(BoFieldTypes.db_Alpha);
            WhsCode.SetEditSize(20);
            Result.Add(WhsCode);

            UDOTableField IssueType = new UDOTableField();
            IssueType.SetName("IssueType");
            IssueType.SetDescription("Issue Type");
            IssueType.SetType(BoFieldTypes.db_Alpha);
            IssueType.SetEditSize(15);
            Result.Add(IssueType);

            UDOTableField Hours = new UDOTableField();
            Hours.SetName("Hours");
            Hours.SetDescription("Hours");
            Hours.SetType(BoFieldTypes.db_Float);
            Hours.SetSubType(BoFldSubTypes.st_Measurement);
            Result.Add(Hours);

            UDOTableField TotalHours = new UDOTableField();
            TotalHours.SetName("TotalHours");
            TotalHours.SetDescription("TotalHours");
            TotalHours.SetType(BoFieldTypes.db_Float);
            TotalHours.SetSubType(BoFldSubTypes.st_Measurement);
            Result.Add(TotalHours);

            UDOTableField MO = new UDOTableField();
            MO.SetName("MO");
            MO.SetDescription("MO");
            MO.SetType(BoFieldTypes.db_Alpha);
            MO.SetEditSize(100);
            Result.Add(MO);

            // Duration holds whole numbers only, up to 11 digits, while the hour fields above
            // accept fractions.
            UDOTableField Duration = new UDOTableField();
            Duration.SetName("Duration");
            Duration.SetDescription("MO Duration");
            Duration.SetType(BoFieldTypes.db_Numeric);
            Duration.SetEditSize(11);
            Result.Add(Duration);

            // Safety accepts only Y or N. The one-character size matches those codes, and new rows
            // default to N.
            UDOTableField Safety = new UDOTableField();
            Safety.SetName("Safety");
            Safety.SetDescription("Safety");
            Safety.SetType(BoFieldTypes.db_Alpha);
            Safety.ValidValuesMD.Add("Y", "Yes");
            Safety.ValidValuesMD.Add("N", "No");
            Safety.SetEditSize(1);
            Safety.DefaultValue = "N";
            Result.Add(Safety);

            return Result;
        }

        /// <summary>
        /// Returns no keys, so nothing in the table definition enforces unique values across lines.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> Result = new List<IUDOTableKey>();

            return Result;
        }
    }
}
