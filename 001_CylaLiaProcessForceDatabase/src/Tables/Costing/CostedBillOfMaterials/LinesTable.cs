/*
 * Describes the columns and business-object settings of a costed bill-of-materials lines table.
 * CreateUDOTable gets the column list from GetFields and an empty key list from
 * CreateKeysCollection, then wraps both in a UDOTable of type master-data lines and sets its UDO
 * capability flags. The forty user fields fall into several groups: line identity and parent
 * GUIDs, BOM, routing, item and warehouse references, quantity and time values, and four parallel
 * groups of five cost columns. Every column is alphanumeric except LineLevel, including the
 * quantity, time and cost columns.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Costing.CostedBillOfMaterials
{
    /// <summary>
    /// Takes the table description and archive table name from base-class properties. This class
    /// supplies only the column list, the keys and the UDO flags, and because it is internal it can
    /// be used only inside its own assembly.
    /// </summary>
    [TableInstall]
    internal class LinesTable : UDOManager
    {
        /// <summary>
        /// Passes the connection straight to the base class and keeps no state of its own. Every
        /// value the table needs comes from the methods below or from base properties.
        /// </summary>
        public LinesTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds a new UDOTable with fresh field and key lists on each call, so repeated calls
        /// never share list instances. The bott_MasterDataLines type makes these rows child lines
        /// of a master-data header object rather than standalone records.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.GetFields();

            // The table name and both UDO values below use the same string, "DORBEFEN_CBM1". Renaming
            // one of them without the others makes the table and its registration refer to
            // different names.
            var result = new UDOTable(fields, "DORBEFEN_CBM1", this.TableDescription, BoUTBTableType.bott_MasterDataLines, this.CreateKeysCollection());
            result.RegisteredUDOCode = "DORBEFEN_CBM1";
            result.RegisteredUDOName = "DORBEFEN_CBM1";
            // ArchiveTableName only matters together with CanArchive, which is set to tYES below.
            result.ArchiveTableName = this.ArchiveTableName;

            // CanLog keeps a change log for the object. Because CanFind and CanCreateDefaultForm
            // are off, there is no Find support and no generated default form for these lines.
            result.CanLog = BoYesNoEnum.tYES;
            result.CanFind = BoYesNoEnum.tNO;
            result.CanArchive = BoYesNoEnum.tYES;
            // Cancel and year transfer are disabled, while delete and close stay allowed.
            result.CanCancel = BoYesNoEnum.tNO;
            result.CanDelete = BoYesNoEnum.tYES;
            result.CanClose = BoYesNoEnum.tYES;
            result.CanCreateDefaultForm = BoYesNoEnum.tNO;
            result.CanYearTransfer = BoYesNoEnum.tNO;

            return result;
        }

        /// <summary>
        /// Left empty because this lines table declares no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds the forty column definitions in a fixed order. Each column is a new UDOTableField
        /// with a name, a description and a type, and alphanumeric columns also get an edit size,
        /// which is their maximum text length.
        /// </summary>
        private List<IUDOField> GetFields()
        {
            var fields = new List<IUDOField>();

            // LineLevel is the only numeric column here and the only one without an edit size.
            var lineLevel = new UDOTableField();
            lineLevel.SetName("LineLevel");
            lineLevel.SetDescription("Line Level");
            lineLevel.SetType(BoFieldTypes.db_Numeric);
            fields.Add(lineLevel);

            var lineType = new UDOTableField();
            lineType.SetName("LineType");
            lineType.SetDescription("Line Type");
            lineType.SetType(BoFieldTypes.db_Alpha);
            lineType.SetEditSize(16);
            fields.Add(lineType);

            // Guid, ParentGuid and ParentBomGuid are 128-character text columns. No keys are
            // declared, so the table enforces neither unique Guid values nor that a parent GUID
            // matches an existing row. Code that writes lines has to keep these links consistent
            // itself.
            var guid = new UDOTableField();
            guid.SetName("Guid");
            guid.SetDescription("GUID");
            guid.SetType(BoFieldTypes.db_Alpha);
            guid.SetEditSize(128);
            fields.Add(guid);

            var parentGuid = new UDOTableField();
            parentGuid.SetName("ParentGuid");
            parentGuid.SetDescription("Parent GUID");
            parentGuid.SetType(BoFieldTypes.db_Alpha);
            parentGuid.SetEditSize(128);
            fields.Add(parentGuid);

            var parentBomGuid = new UDOTableField();
            parentBomGuid.SetName("ParentBomGuid");
            parentBomGuid.SetDescription("Parent BOM GUID");
            parentBomGuid.SetType(BoFieldTypes.db_Alpha);
            parentBomGuid.SetEditSize(128);
            fields.Add(parentBomGuid);

            var bomCode = new UDOTableField();
            bomCode.SetName("BomCode");
            bomCode.SetDescription("Bill of Materials Code");
            bomCode.SetType(BoFieldTypes.db_Alpha);
            bomCode.SetEditSize(50);
            fields.Add(bomCode);

            var bomItemType = new UDOTableField();
            bomItemType.SetName("BomItemType");
            bomItemType.SetDescription("Bill of Materials' Item Type");
            bomItemType.SetType(BoFieldTypes.db_Alpha);
            bomItemType.SetEditSize(4);
            fields.Add(bomItemType);

            // BomLineNo is text, not a number. Its 11 characters hold any 32-bit integer written
            // in decimal; for example, -2147483648 is exactly 11 characters.
            var bomLineNumber = new UDOTableField();
            bomLineNumber.SetName("BomLineNo");
            bomLineNumber.SetDescription("Bill of Materials' Line no.");
            bomLineNumber.SetType(BoFieldTypes.db_Alpha);
            bomLineNumber.SetEditSize(11);
            fields.Add(bomLineNumber);

            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            fields.Add(itemCode);

            var rtgCode = new UDOTableField();
            rtgCode.SetName("RtgCode");
            rtgCode.SetDescription("Routing Code");
            rtgCode.SetType(BoFieldTypes.db_Alpha);
            rtgCode.SetEditSize(20);
            fields.Add(rtgCode);

            var oprCode = new UDOTableField();
            oprCode.SetName("OprCode");
            oprCode.SetDescription("Operation Code");
            oprCode.SetType(BoFieldTypes.db_Alpha);
            oprCode.SetEditSize(20);
            fields.Add(oprCode);

            var rscCode = new UDOTableField();
            rscCode.SetName("RscCode");
            rscCode.SetDescription("Resource Code");
            rscCode.SetType(BoFieldTypes.db_Alpha);
            rscCode.SetEditSize(20);
            fields.Add(rscCode);

            var revCode = new UDOTableField();
            revCode.SetName("RevCode");
            revCode.SetDescription("Revision Code");
            revCode.SetType(BoFieldTypes.db_Alpha);
            revCode.SetEditSize(20);
            fields.Add(revCode);

            var whsCode = new UDOTableField();
            whsCode.SetName("WhsCode");
            whsCode.SetDescription("Warehouse Code");
            whsCode.SetType(BoFieldTypes.db_Alpha);
            whsCode.SetEditSize(8);
            fields.Add(whsCode);

            // Quantity is stored as up to 128 characters of text, so SQL sorting compares strings
            // unless the value is cast. For example, "10" sorts before "9", so readers must parse
            // the value before doing arithmetic.
            var qty = new UDOTableField();
            qty.SetName("Quantity");
            qty.SetDescription("Quantity");
            qty.SetType(BoFieldTypes.db_Alpha);
            qty.SetEditSize(128);
            fields.Add(qty);

            var invUoM = new UDOTableField();
            invUoM.SetName("InventoryUoM");
            invUoM.SetDescription("Inventory UoM");
            invUoM.SetType(BoFieldTypes.db_Alpha);
            invUoM.SetEditSize(100);
            fields.Add(invUoM);

            var rscTime = new UDOTableField();
            rscTime.SetName("RscTime");
            rscTime.SetDescription("Resource Time");
            rscTime.SetType(BoFieldTypes.db_Alpha);
            rscTime.SetEditSize(32);
            fields.Add(rscTime);

            // RscTime and RscTimeInSec are independent 32-character text columns. The table does
            // not derive one from the other, so writers must fill both.
            var rscTimeInSec = new UDOTableField();
            rscTimeInSec.SetName("RscTimeInSec");
            rscTimeInSec.SetDescription("Resource Time in Seconds");
            rscTimeInSec.SetType(BoFieldTypes.db_Alpha);
            rscTimeInSec.SetEditSize(32);
            fields.Add(rscTimeInSec);

            var costingType = new UDOTableField();
            costingType.SetName("CostingType");
            costingType.SetDescription("Costing Type");
            costingType.SetType(BoFieldTypes.db_Alpha);
            costingType.SetEditSize(4);
            fields.Add(costingType);

            // Uses the same 11-character text size as BomLineNo.
            var costingPriceListId = new UDOTableField();
            costingPriceListId.SetName("CostingPriceListId");
            costingPriceListId.SetDescription("Costing Price List ID");
            costingPriceListId.SetType(BoFieldTypes.db_Alpha);
            costingPriceListId.SetEditSize(11);
            fields.Add(costingPriceListId);

            // From here on, four groups (ATL, LL, CA, TC) repeat the same five columns: Material,
            // Resources, FixOH, VarOH and Total. Each is 128-character text with a default of "0",
            // so a row inserted without these values reads "0" rather than empty, and parsing it
            // gives zero.
            var atlMaterial = new UDOTableField();
            atlMaterial.SetName("ATLMaterial");
            atlMaterial.SetDescription("ATL Material");
            atlMaterial.SetType(BoFieldTypes.db_Alpha);
            atlMaterial.SetEditSize(128);
            atlMaterial.DefaultValue = "0";
            fields.Add(atlMaterial);

            var atlResources = new UDOTableField();
            atlResources.SetName("ATLResources");
            atlResources.SetDescription("ATL Resources");
            atlResources.SetType(BoFieldTypes.db_Alpha);
            atlResources.SetEditSize(128);
            atlResources.DefaultValue = "0";
            fields.Add(atlResources);

            var atlFixOH = new UDOTableField();
            atlFixOH.SetName("ATLFixOH");
            atlFixOH.SetDescription("ATL Fixed O/H");
            atlFixOH.SetType(BoFieldTypes.db_Alpha);
            atlFixOH.SetEditSize(128);
            atlFixOH.DefaultValue = "0";
            fields.Add(atlFixOH);

            var atlVarOH = new UDOTableField();
            atlVarOH.SetName("ATLVarOH");
            atlVarOH.SetDescription("ATL Variable O/H");
            atlVarOH.SetType(BoFieldTypes.db_Alpha);
            atlVarOH.SetEditSize(128);
            atlVarOH.DefaultValue = "0";
            fields.Add(atlVarOH);

            // The Total column is stored alongside the other four columns of its group, and
            // nothing in the table ties its value to theirs. Whatever updates a group must write
            // Total as well.
            var atlTotal = new UDOTableField();
            atlTotal.SetName("ATLTotal");
            atlTotal.SetDescription("ATL Total");
            atlTotal.SetType(BoFieldTypes.db_Alpha);
            atlTotal.SetEditSize(128);
            atlTotal.DefaultValue = "0";
            fields.Add(atlTotal);

            // The LL group has the same five columns, sizes and "0" defaults as ATL, so a change
            // to one group's layout usually needs the same change in the other three.
            var llMaterial = new UDOTableField();
            llMaterial.SetName("LLMaterial");
            llMaterial.SetDescription("LL Material");
            llMaterial.SetType(BoFieldTypes.db_Alpha);
            llMaterial.SetEditSize(128);
            llMaterial.DefaultValue = "0";
            fields.Add(llMaterial);

            var llResources = new UDOTableField();
            llResources.SetName("LLResources");
            llResources.SetDescription("LL Resources");
            llResources.SetType(BoFieldTypes.db_Alpha);
            llResources.SetEditSize(128);
            llResources.DefaultValue = "0";
            fields.Add(llResources);

            var llFixOH = new UDOTableField();
            llFixOH.SetName("LLFixOH");
            llFixOH.SetDescription("LL Fixed O/H");
            llFixOH.SetType(BoFieldTypes.db_Alpha);
            llFixOH.SetEditSize(128);
            llFixOH.DefaultValue = "0";
            fields.Add(llFixOH);

            var llVarOH = new UDOTableField();
            llVarOH.SetName("LLVarOH");
            llVarOH.SetDescription("LL Variable O/H");
            llVarOH.SetType(BoFieldTypes.db_Alpha);
            llVarOH.SetEditSize(128);
            llVarOH.DefaultValue = "0";
            fields.Add(llVarOH);

            var llTotal = new UDOTableField();
            llTotal.SetName("LLTotal");
            llTotal.SetDescription("LL Total");
            llTotal.SetType(BoFieldTypes.db_Alpha);
            llTotal.SetEditSize(128);
            llTotal.DefaultValue = "0";
            fields.Add(llTotal);

            // The CA group follows the same pattern as ATL and LL.
            var caMaterial = new UDOTableField();
            caMaterial.SetName("CAMaterial");
            caMaterial.SetDescription("CA Material");
            caMaterial.SetType(BoFieldTypes.db_Alpha);
            caMaterial.SetEditSize(128);
            caMaterial.DefaultValue = "0";
            fields.Add(caMaterial);

            var caResources = new UDOTableField();
            caResources.SetName("CAResources");
            caResources.SetDescription("CA Resources");
            caResources.SetType(BoFieldTypes.db_Alpha);
            caResources.SetEditSize(128);
            caResources.DefaultValue = "0";
            fields.Add(caResources);

            var caFixOH = new UDOTableField();
            caFixOH.SetName("CAFixOH");
            caFixOH.SetDescription("CA Fixed O/H");
            caFixOH.SetType(BoFieldTypes.db_Alpha);
            caFixOH.SetEditSize(128);
            caFixOH.DefaultValue = "0";
            fields.Add(caFixOH);

            var caVarOH = new UDOTableField();
            caVarOH.SetName("CAVarOH");
            caVarOH.SetDescription("CA Variable O/H");
            caVarOH.SetType(BoFieldTypes.db_Alpha);
            caVarOH.SetEditSize(128);
            caVarOH.DefaultValue = "0";
            fields.Add(caVarOH);

            var caTotal = new UDOTableField();
            caTotal.SetName("CATotal");
            caTotal.SetDescription("CA Total");
            caTotal.SetType(BoFieldTypes.db_Alpha);
            caTotal.SetEditSize(128);
            caTotal.DefaultValue = "0";
            fields.Add(caTotal);

            // The TC group is the last of the four and has the same shape as the others.
            var tcMaterial = new UDOTableField();
            tcMaterial.SetName("TCMaterial");
            tcMaterial.SetDescription("TC Material");
            tcMaterial.SetType(BoFieldTypes.db_Alpha);
            tcMaterial.SetEditSize(128);
            tcMaterial.DefaultValue = "0";
            fields.Add(tcMaterial);

            var tcResources = new UDOTableField();
            tcResources.SetName("TCResources");
            tcResources.SetDescription("TC Resources");
            tcResources.SetType(BoFieldTypes.db_Alpha);
            tcResources.SetEditSize(128);
            tcResources.DefaultValue = "0";
            fields.Add(tcResources);

            var tcFixOH = new UDOTableField();
            tcFixOH.SetName("TCFixOH");
            tcFixOH.SetDescription("TC Fixed O/H");
            tcFixOH.SetType(BoFieldTypes.db_Alpha);
            tcFixOH.SetEditSize(128);
            tcFixOH.DefaultValue = "0";
            fields.Add(tcFixOH);

            var tcVarOH = new UDOTableField();
            tcVarOH.SetName("TCVarOH");
            tcVarOH.SetDescription("TC Variable O/H");
            tcVarOH.SetType(BoFieldTypes.db_Alpha);
            tcVarOH.SetEditSize(128);
            tcVarOH.DefaultValue = "0";
            fields.Add(tcVarOH);

            var tcTotal = new UDOTableField();
            tcTotal.SetName("TCTotal");
            tcTotal.SetDescription("TC Total");
            tcTotal.SetType(BoFieldTypes.db_Alpha);
            tcTotal.SetEditSize(128);
            tcTotal.DefaultValue = "0";
            fields.Add(tcTotal);

            // Returns all forty fields. Renaming a field here changes the column name the table is
            // created with, so code that reads that column by name must change with it.
            return fields;
        }

        /// <summary>
        /// Returns an empty list, so the table gets no user-defined keys and no column or
        /// combination of columns is kept unique at table level.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keysCollection = new List<IUDOTableKey>();

            return keysCollection;
        }
    }
}
