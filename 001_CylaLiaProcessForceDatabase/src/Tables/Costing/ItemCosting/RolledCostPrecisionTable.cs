/*
 * Defines the "Rolled Cost" lines table of item costing as a user-defined object, following the
 * same pattern as the scrap and costing details tables. The constructor passes the connection to
 * UDOManager. CreateUDOTable wraps the columns from GetChildFields in a master data lines
 * definition registered under a single code, and SetChildTables adds nothing. Each row carries a
 * use flag, a routing code and a warehouse, followed by four groups of cost columns prefixed ATL,
 * LL, CA and TC. Each group has Material, Resources, Fixed O/H, Variable O/H and Total columns.
 * Unlike the other costing tables, every cost column here is text with a default of "0".
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Costing.ItemCosting
{
    /// <summary>
    /// Tagged with the same AFTER_MANUAL install order as the other item costing tables.
    /// </summary>
    [TableInstall(TableInstallOrder.AFTER_MANUAL)]
    public class RolledCostPrecisionTable : UDOManager
    {
        /// <summary>
        /// No setup of its own; the connection is handed to the base class.
        /// </summary>
        public RolledCostPrecisionTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds a new definition on each call, with fresh field objects from GetChildFields.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // The same string is used as the table name and, two lines below, as the registered
            // UDO code and name; changing one of them leaves the others as they were.
            IUDOTable table = new UDOTable(GetChildFields(), "DORBEFEN_ITC5", "Item Costing: Rolled Cost", BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOCode = "DORBEFEN_ITC5";
            table.RegisteredUDOName = "DORBEFEN_ITC5";
            // Copies the inherited ArchiveTableName value onto the definition.
            table.ArchiveTableName = ArchiveTableName;
            // Sets the DI API's CanLog flag on the registered object, as the other two costing
            // tables do.
            table.CanLog = BoYesNoEnum.tYES;
            return table;
        }

        /// <summary>
        /// Empty, so no nested tables hang off this lines table.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns 23 columns. The first three are Use, RtgCode and WhsCode. Then come 20 group
        /// columns, five for each of the four prefixes, always in the order Material, Resources,
        /// FixOH, VarOH, Total.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            // The list order is the order in which the columns reach the UDOTable constructor.
            List<IUDOField> childFields = new List<IUDOField>();
            IUDOField useField = new UDOTableField();
            useField.SetName("Use");
            useField.SetDescription("Use");
            useField.SetType(BoFieldTypes.db_Alpha);
            useField.SetEditSize(1);
            childFields.Add(useField);
            // The routing code is text of up to 20 characters. It exists only in this table, not
            // in the scrap or costing details tables.
            IUDOField routingCodeField = new UDOTableField();
            routingCodeField.SetName("RtgCode");
            routingCodeField.SetDescription("Routing Code");
            routingCodeField.SetType(BoFieldTypes.db_Alpha);
            routingCodeField.SetEditSize(20);
            childFields.Add(routingCodeField);
            // The warehouse code has the same 30-character text layout as in the other costing
            // tables.
            IUDOField whsCodeField = new UDOTableField();
            whsCodeField.SetName("WhsCode");
            whsCodeField.SetDescription("Warehouse Code");
            whsCodeField.SetType(BoFieldTypes.db_Alpha);
            whsCodeField.SetEditSize(30);
            childFields.Add(whsCodeField);
            // Cost values in this table are db_Alpha with an edit size of 128, so they are held as
            // strings of up to 128 characters. Code reading them gets text and must parse it
            // before doing any arithmetic.
            IUDOField ATLMaterialField = new UDOTableField();
            ATLMaterialField.SetName("ATLMaterial");
            ATLMaterialField.SetDescription("ATL Material");
            ATLMaterialField.SetType(BoFieldTypes.db_Alpha);
            ATLMaterialField.SetEditSize(128);
            // DefaultValue gives the column the text "0". Every one of the 20 group columns
            // repeats this same setting.
            ATLMaterialField.DefaultValue = "0";
            childFields.Add(ATLMaterialField);
            IUDOField ATLResourcesField = new UDOTableField();
            ATLResourcesField.SetName("ATLResources");
            ATLResourcesField.SetDescription("ATL Resources");
            ATLResourcesField.SetType(BoFieldTypes.db_Alpha);
            ATLResourcesField.SetEditSize(128);
            ATLResourcesField.DefaultValue = "0";
            childFields.Add(ATLResourcesField);
            IUDOField ATLFixOHField = new UDOTableField();
            ATLFixOHField.SetName("ATLFixOH");
            ATLFixOHField.SetDescription("ATL Fixed O/H");
            ATLFixOHField.SetType(BoFieldTypes.db_Alpha);
            ATLFixOHField.SetEditSize(128);
            ATLFixOHField.DefaultValue = "0";
            childFields.Add(ATLFixOHField);
            IUDOField ATLVarOHField = new UDOTableField();
            ATLVarOHField.SetName("ATLVarOH");
            ATLVarOHField.SetDescription("ATL Variable O/H");
            ATLVarOHField.SetType(BoFieldTypes.db_Alpha);
            ATLVarOHField.SetEditSize(128);
            ATLVarOHField.DefaultValue = "0";
            childFields.Add(ATLVarOHField);
            IUDOField ATLTotalField = new UDOTableField();
            ATLTotalField.SetName("ATLTotal");
            ATLTotalField.SetDescription("ATL Total");
            ATLTotalField.SetType(BoFieldTypes.db_Alpha);
            ATLTotalField.SetEditSize(128);
            ATLTotalField.DefaultValue = "0";
            childFields.Add(ATLTotalField);
            // The LL group copies the ATL layout exactly, with the same five suffixes, the same
            // type and size, and the same "0" default.
            IUDOField LLMaterialField = new UDOTableField();
            LLMaterialField.SetName("LLMaterial");
            LLMaterialField.SetDescription("LL Material");
            LLMaterialField.SetType(BoFieldTypes.db_Alpha);
            LLMaterialField.SetEditSize(128);
            LLMaterialField.DefaultValue = "0";
            childFields.Add(LLMaterialField);
            IUDOField LLResourcesField = new UDOTableField();
            LLResourcesField.SetName("LLResources");
            LLResourcesField.SetDescription("LL Resources");
            LLResourcesField.SetType(BoFieldTypes.db_Alpha);
            LLResourcesField.SetEditSize(128);
            LLResourcesField.DefaultValue = "0";
            childFields.Add(LLResourcesField);
            IUDOField LLFixOHField = new UDOTableField();
            LLFixOHField.SetName("LLFixOH");
            LLFixOHField.SetDescription("LL Fixed O/H");
            LLFixOHField.SetType(BoFieldTypes.db_Alpha);
            LLFixOHField.SetEditSize(128);
            LLFixOHField.DefaultValue = "0";
            childFields.Add(LLFixOHField);
            IUDOField LLVarOHField = new UDOTableField();
            LLVarOHField.SetName("LLVarOH");
            LLVarOHField.SetDescription("LL Variable O/H");
            LLVarOHField.SetType(BoFieldTypes.db_Alpha);
            LLVarOHField.SetEditSize(128);
            LLVarOHField.DefaultValue = "0";
            childFields.Add(LLVarOHField);
            IUDOField LLTotalField = new UDOTableField();
            LLTotalField.SetName("LLTotal");
            LLTotalField.SetDescription("LL Total");
            LLTotalField.SetType(BoFieldTypes.db_Alpha);
            LLTotalField.SetEditSize(128);
            LLTotalField.DefaultValue = "0";
            childFields.Add(LLTotalField);
            // The CA group again repeats the five-column layout with identical settings.
            IUDOField CAMaterialField = new UDOTableField();
            CAMaterialField.SetName("CAMaterial");
            CAMaterialField.SetDescription("CA Material");
            CAMaterialField.SetType(BoFieldTypes.db_Alpha);
            CAMaterialField.SetEditSize(128);
            CAMaterialField.DefaultValue = "0";
            childFields.Add(CAMaterialField);
            IUDOField CAResourcesField = new UDOTableField();
            CAResourcesField.SetName("CAResources");
            CAResourcesField.SetDescription("CA Resources");
            CAResourcesField.SetType(BoFieldTypes.db_Alpha);
            CAResourcesField.SetEditSize(128);
            CAResourcesField.DefaultValue = "0";
            childFields.Add(CAResourcesField);
            IUDOField CAFixOHField = new UDOTableField();
            CAFixOHField.SetName("CAFixOH");
            CAFixOHField.SetDescription("CA Fixed O/H");
            CAFixOHField.SetType(BoFieldTypes.db_Alpha);
            CAFixOHField.SetEditSize(128);
            CAFixOHField.DefaultValue = "0";
            childFields.Add(CAFixOHField);
            IUDOField CAVarOHField = new UDOTableField();
            CAVarOHField.SetName("CAVarOH");
            CAVarOHField.SetDescription("CA Variable O/H");
            CAVarOHField.SetType(BoFieldTypes.db_Alpha);
            CAVarOHField.SetEditSize(128);
            CAVarOHField.DefaultValue = "0";
            childFields.Add(CAVarOHField);
            IUDOField CATotalField = new UDOTableField();
            CATotalField.SetName("CATotal");
            CATotalField.SetDescription("CA Total");
            CATotalField.SetType(BoFieldTypes.db_Alpha);
            CATotalField.SetEditSize(128);
            CATotalField.DefaultValue = "0";
            childFields.Add(CATotalField);
            // The TC group is the last of the four and has the same five columns.
            IUDOField TCMaterialField = new UDOTableField();
            TCMaterialField.SetName("TCMaterial");
            TCMaterialField.SetDescription("TC Material");
            TCMaterialField.SetType(BoFieldTypes.db_Alpha);
            TCMaterialField.SetEditSize(128);
            TCMaterialField.DefaultValue = "0";
            childFields.Add(TCMaterialField);
            IUDOField TCResourcesField = new UDOTableField();
            TCResourcesField.SetName("TCResources");
            TCResourcesField.SetDescription("TC Resources");
            TCResourcesField.SetType(BoFieldTypes.db_Alpha);
            TCResourcesField.SetEditSize(128);
            TCResourcesField.DefaultValue = "0";
            childFields.Add(TCResourcesField);
            IUDOField TCFixOHField = new UDOTableField();
            TCFixOHField.SetName("TCFixOH");
            TCFixOHField.SetDescription("TC Fixed O/H");
            TCFixOHField.SetType(BoFieldTypes.db_Alpha);
            TCFixOHField.SetEditSize(128);
            TCFixOHField.DefaultValue = "0";
            childFields.Add(TCFixOHField);
            IUDOField TCVarOHField = new UDOTableField();
            TCVarOHField.SetName("TCVarOH");
            TCVarOHField.SetDescription("TC Variable O/H");
            TCVarOHField.SetType(BoFieldTypes.db_Alpha);
            TCVarOHField.SetEditSize(128);
            TCVarOHField.DefaultValue = "0";
            childFields.Add(TCVarOHField);
            // TCTotal, like the other totals, is plain stored text, and nothing here ties it to
            // the other four columns of its group.
            IUDOField TCTotalField = new UDOTableField();
            TCTotalField.SetName("TCTotal");
            TCTotalField.SetDescription("TC Total");
            TCTotalField.SetType(BoFieldTypes.db_Alpha);
            TCTotalField.SetEditSize(128);
            TCTotalField.DefaultValue = "0";
            childFields.Add(TCTotalField);
            // The list now holds 23 definitions, ending with TCTotal.
            return childFields;
        }
    }
}
