/*
 * Defines the user-defined table and object for the coproduct lines of a manufacturing order, so
 * they can be installed in the company database through the DI API. CreateUDOTable is the
 * UDOManager override that assembles the definition. It first takes the field list from
 * CreateFields, then wraps it in a document-lines table and sets the registered name, code and
 * archive settings. CreateFields builds a fresh list of 39 field definitions on every call, and
 * SetChildTables adds nothing, so this table has no child tables of its own.
 */
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall]
    public partial class ManufacturingOrderCoproductsTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager; this class keeps no state besides what the
        /// base holds.
        /// </summary>
        public ManufacturingOrderCoproductsTable(IUIDIConnection connection) : base(connection) { }
        /// <summary>
        /// The field list has to exist before the UDOTable is constructed, because the constructor
        /// receives the list rather than fields being added afterwards.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldsList = this.CreateFields();

            // bott_DocumentLines makes this a line table belonging to a document, not a
            // master-data or header table, so each row is one coproduct line.
            IUDOTable outputTable = new UDOTable(fieldsList, ROW_TABLE_MOR_COPRODUCTS_NAME, ROW_TABLE_MOR_COPRODUCTS_DESCRIPTION
                                        , BoUTBTableType.bott_DocumentLines);

            // The same constant serves as both the table name and the registered object name, so a
            // change to that constant renames both together.
            outputTable.RegisteredUDOName = ROW_TABLE_MOR_COPRODUCTS_NAME;
            outputTable.RegisteredUDOCode = ROW_TABLE_MOR_COPRODUCTS_DEFAULT_CODE;
            outputTable.CanArchive = BoYesNoEnum.tYES;
            // The archive table name is a literal rather than a constant, so it does not follow
            // any change to the table name constants.
            outputTable.ArchiveTableName = "DORBEFEN_AMOR1";
            return outputTable;
        }
        /// <summary>
        /// Each block below creates one field, sets its name, description, type, optional subtype,
        /// edit size and default, then appends it. The order of the Add calls is the order of
        /// fields in the definition.
        /// </summary>
        private List<IUDOField> CreateFields()
        {

            List<IUDOField> fieldsList = new List<IUDOField>();

            #region Fields

            // Numeric with edit size 10, holding the line's sequence number.
            IUDOField sequence = new UDOTableField();
            sequence.SetName("Sequence");
            sequence.SetDescription("Sequence");
            sequence.SetType(BoFieldTypes.db_Numeric);
            sequence.SetEditSize(10);
            fieldsList.Add(sequence);

            IUDOField itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            fieldsList.Add(itemCode);

            // The local is called itemName, but the field is registered as Description; only the
            // SetName value reaches the table definition.
            IUDOField itemName = new UDOTableField();
            itemName.SetName("Description");
            itemName.SetDescription("Description of Coproducts");
            itemName.SetType(BoFieldTypes.db_Alpha);
            itemName.SetEditSize(200);
            fieldsList.Add(itemName);

            IUDOField revision = new UDOTableField();
            revision.SetName("Revision");
            revision.SetDescription("Revision of Coproducts");
            revision.SetType(BoFieldTypes.db_Alpha);
            revision.SetEditSize(20);
            fieldsList.Add(revision);

            // Float with the quantity subtype, so values take the quantity precision; the edit
            // size of 50 is set as well.
            IUDOField factor = new UDOTableField();
            factor.SetName("Factor");
            factor.SetDescription("Factor of Coproducts");
            factor.SetType(BoFieldTypes.db_Float);
            factor.SetSubType(BoFldSubTypes.st_Quantity);
            factor.SetEditSize(50);
            fieldsList.Add(factor);

            IUDOField factorDescr = new UDOTableField();
            factorDescr.SetName("FactorDescription");
            factorDescr.SetDescription("Factor Description");
            factorDescr.SetType(BoFieldTypes.db_Alpha);
            factorDescr.SetEditSize(100);
            fieldsList.Add(factorDescr);

            IUDOField quantity = new UDOTableField();
            quantity.SetName("Quantity");
            quantity.SetDescription("Quantity");
            quantity.SetType(BoFieldTypes.db_Float);
            quantity.SetSubType(BoFldSubTypes.st_Quantity);
            quantity.SetEditSize(20);
            fieldsList.Add(quantity);

            // Result and BatchResult are both floats with the quantity subtype; their descriptions
            // tie them to the Formula field below.
            IUDOField result = new UDOTableField();
            result.SetName("Result");
            result.SetDescription("Result of Formula");
            result.SetType(BoFieldTypes.db_Float);
            result.SetSubType(BoFldSubTypes.st_Quantity);
            result.SetEditSize(30);
            fieldsList.Add(result);

            IUDOField batchResult = new UDOTableField();
            batchResult.SetName("BatchResult");
            batchResult.SetDescription("Batch Result");
            batchResult.SetType(BoFieldTypes.db_Float);
            batchResult.SetSubType(BoFldSubTypes.st_Quantity);
            batchResult.SetEditSize(30);
            fieldsList.Add(batchResult);

            // Memo type suits formula text of arbitrary length; an edit size of 150 is still
            // passed.
            IUDOField formula = new UDOTableField();
            formula.SetName("Formula");
            formula.SetDescription("Formula for Coproducts");
            formula.SetType(BoFieldTypes.db_Memo);
            formula.SetEditSize(150);
            fieldsList.Add(formula);

            IUDOField uom = new UDOTableField();
            uom.SetName("InventoryUoM");
            uom.SetDescription("Unit of measure");
            uom.SetType(BoFieldTypes.db_Alpha);
            uom.SetEditSize(100);
            fieldsList.Add(uom);

            IUDOField type = new UDOTableField();
            type.SetName("Type");
            type.SetDescription("Type");
            type.SetType(BoFieldTypes.db_Alpha);
            type.SetEditSize(30);
            fieldsList.Add(type);

            // No SetType call is made here, so IssueType keeps whatever type a new UDOTableField
            // starts with.
            IUDOField issueType = new UDOTableField();
            issueType.SetName("IssueType");
            issueType.SetDescription("Issue Type");
            issueType.SetEditSize(15);
            fieldsList.Add(issueType);

            // Memo with no edit size set.
            IUDOField remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            fieldsList.Add(remarks);

            // BaseQty, PlannedQty and ActualQty share one pattern: float, quantity subtype, edit
            // size 11.
            IUDOField baseQty = new UDOTableField();
            baseQty.SetName("BaseQty");
            baseQty.SetDescription("Base Qty");
            baseQty.SetEditSize(11);
            baseQty.SetType(BoFieldTypes.db_Float);
            baseQty.SetSubType(BoFldSubTypes.st_Quantity);
            fieldsList.Add(baseQty);

            IUDOField plannedQty = new UDOTableField();
            plannedQty.SetName("PlannedQty");
            plannedQty.SetDescription("Planned Qty");
            plannedQty.SetEditSize(11);
            plannedQty.SetType(BoFieldTypes.db_Float);
            plannedQty.SetSubType(BoFldSubTypes.st_Quantity);
            fieldsList.Add(plannedQty);

            IUDOField actualQty = new UDOTableField();
            actualQty.SetName("ActualQty");
            actualQty.SetDescription("Actual Qty");
            actualQty.SetEditSize(11);
            actualQty.SetType(BoFieldTypes.db_Float);
            actualQty.SetSubType(BoFldSubTypes.st_Quantity);
            fieldsList.Add(actualQty);

            IUDOField whsCode = new UDOTableField();
            whsCode.SetName("WhsCode");
            whsCode.SetDescription("Warehouse");
            whsCode.SetType(BoFieldTypes.db_Alpha);
            whsCode.SetEditSize(8);
            fieldsList.Add(whsCode);

            // Defaults to "Y" when a row is added without a value; the edit size of 5 leaves room
            // beyond that single character.
            IUDOField editable = new UDOTableField();
            editable.SetName("Editable");
            editable.SetDescription("Description");
            editable.SetType(BoFieldTypes.db_Alpha);
            editable.SetEditSize(5);
            editable.DefaultValue = "Y";
            fieldsList.Add(editable);

            // Numeric line reference, sized like Sequence at 10.
            IUDOField baseLine = new UDOTableField();
            baseLine.SetName("BaseLine");
            baseLine.SetDescription("Base Line");
            baseLine.SetType(BoFieldTypes.db_Numeric);
            baseLine.SetEditSize(10);
            fieldsList.Add(baseLine);            

            // OcrCode through OcrCode5 are five alphanumeric fields of size 8 each. Only the order
            // of the SetEditSize and SetType calls varies between them.
            IUDOField ocrCode = new UDOTableField();
            ocrCode.SetName("OcrCode");
            ocrCode.SetDescription("Distribution Rule");
            ocrCode.SetType(BoFieldTypes.db_Alpha);
            ocrCode.SetEditSize(8);
            fieldsList.Add(ocrCode);

            IUDOField ocrCode2 = new UDOTableField();
            ocrCode2.SetName("OcrCode2");
            ocrCode2.SetDescription("Costing Code 2");
            ocrCode2.SetEditSize(8);
            ocrCode2.SetType(BoFieldTypes.db_Alpha);
            fieldsList.Add(ocrCode2);

            IUDOField ocrCode3 = new UDOTableField();
            ocrCode3.SetName("OcrCode3");
            ocrCode3.SetDescription("Costing Code 3");
            ocrCode3.SetEditSize(8);
            ocrCode3.SetType(BoFieldTypes.db_Alpha);
            fieldsList.Add(ocrCode3);

            IUDOField ocrCode4 = new UDOTableField();
            ocrCode4.SetName("OcrCode4");
            ocrCode4.SetDescription("Costing Code 4");
            ocrCode4.SetEditSize(8);
            ocrCode4.SetType(BoFieldTypes.db_Alpha);
            fieldsList.Add(ocrCode4);

            IUDOField ocrCode5 = new UDOTableField();
            ocrCode5.SetName("OcrCode5");
            ocrCode5.SetDescription("Costing Code 5");
            ocrCode5.SetEditSize(8);
            ocrCode5.SetType(BoFieldTypes.db_Alpha);
            fieldsList.Add(ocrCode5);

            // Alphanumeric, size 20.
            IUDOField project = new UDOTableField();
            project.SetName("Project");
            project.SetDescription("Project");
            project.SetEditSize(20);
            project.SetType(BoFieldTypes.db_Alpha);
            fieldsList.Add(project);

            // The local is called currency, but the field is registered as Price, a float with the
            // price subtype.
            IUDOField currency = new UDOTableField();
            currency.SetName("Price");
            currency.SetDescription("Receipt Price");
            currency.SetType(BoFieldTypes.db_Float);
            currency.SetSubType(BoFldSubTypes.st_Price);
            currency.SetEditSize(1);
            fieldsList.Add(currency);
            
            // Single-character flag that defaults to "N" for new rows.
            IUDOField locked = new UDOTableField();
            locked.SetName("Locked");
            locked.SetDescription("Locked");
            locked.SetType(BoFieldTypes.db_Alpha);
            locked.SetEditSize(1);
            locked.DefaultValue = "N";
            fieldsList.Add(locked);

            // Alphanumeric, size 7.
            IUDOField origin = new UDOTableField();
            origin.SetName("Origin");
            origin.SetDescription("Origin");
            origin.SetType(BoFieldTypes.db_Alpha);
            origin.SetEditSize(7);
            fieldsList.Add(origin);

            // ItemCost, FixedCost, VariableCost, ItemResources and CostTotal are all floats with
            // the price subtype and no edit size set.
            IUDOField itemCost = new UDOTableField();
            itemCost.SetName("ItemCost");
            itemCost.SetDescription("Item Cost");
            itemCost.SetType(BoFieldTypes.db_Float);
            itemCost.SetSubType(BoFldSubTypes.st_Price);
            fieldsList.Add(itemCost);


            IUDOField fixedCost = new UDOTableField();
            fixedCost.SetName("FixedCost");
            fixedCost.SetDescription("FixedCost");
            fixedCost.SetType(BoFieldTypes.db_Float);
            fixedCost.SetSubType(BoFldSubTypes.st_Price);
            fieldsList.Add(fixedCost);

            IUDOField variableCost = new UDOTableField();
            variableCost.SetName("VariableCost");
            variableCost.SetDescription("VariableCost");
            variableCost.SetType(BoFieldTypes.db_Float);
            variableCost.SetSubType(BoFldSubTypes.st_Price);
            fieldsList.Add(variableCost);

            IUDOField itemResources = new UDOTableField();
            itemResources.SetName("ItemResources");
            itemResources.SetDescription("Item Resources");
            itemResources.SetType(BoFieldTypes.db_Float);
            itemResources.SetSubType(BoFldSubTypes.st_Price);
            fieldsList.Add(itemResources);

            IUDOField totalCost = new UDOTableField();
            totalCost.SetName("CostTotal");
            totalCost.SetDescription("Cost Total");
            totalCost.SetType(BoFieldTypes.db_Float);
            totalCost.SetSubType(BoFldSubTypes.st_Price);
            fieldsList.Add(totalCost);

            // From here the locals are typed as UDOTableField rather than IUDOField. They are
            // still accepted by the List<IUDOField> because the class is assignable to the
            // interface, as the earlier blocks show. Yield is a percentage that defaults to "100".
            UDOTableField yield = new UDOTableField();
            yield.SetName("Yield");
            yield.SetDescription("Yield Percentage");
            yield.SetType(BoFieldTypes.db_Float);
            yield.SetSubType(BoFldSubTypes.st_Percentage);
            yield.SetEditSize(11);
            yield.DefaultValue = "100";
            fieldsList.Add(yield);

            // StartDate and EndDate are date fields with no edit size.
            UDOTableField startDate = new UDOTableField();
            startDate.SetName("StartDate");
            startDate.SetDescription("Start Date");
            startDate.SetType(BoFieldTypes.db_Date);
            fieldsList.Add(startDate);

            UDOTableField endDate = new UDOTableField();
            endDate.SetName("EndDate");
            endDate.SetDescription("End Date");
            endDate.SetType(BoFieldTypes.db_Date);
            fieldsList.Add(endDate);

            // Float with the price subtype, like the other cost fields.
            UDOTableField actCost = new UDOTableField();
            actCost.SetName("ActCost");
            actCost.SetDescription("Actual Cost Value");
            actCost.SetType(BoFieldTypes.db_Float);
            actCost.SetSubType(BoFldSubTypes.st_Price);
            fieldsList.Add(actCost);

            // Numeric line reference of size 10, described as pointing at a phantom line.
            IUDOField baseWIPLineNumber = new UDOTableField();
            baseWIPLineNumber.SetName("BaseWIPLineNum");
            baseWIPLineNumber.SetDescription("Base Phantom Line Num");
            baseWIPLineNumber.SetType(BoFieldTypes.db_Numeric);
            baseWIPLineNumber.SetEditSize(10);
            fieldsList.Add(baseWIPLineNumber);  
            #endregion

            // The caller receives all 39 definitions in the order they were added.
            return fieldsList;
        }
        /// <summary>
        /// Left empty, so the base registers no child tables for this object.
        /// </summary>
        protected override void SetChildTables()
        {     
        }
    }
}
