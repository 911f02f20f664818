/*
 * Defines the revision-line table of the item details master data and moves old remark values into
 * it during one schema upgrade step. CreateUDOTable combines the column list from CreateFields
 * with the key from CreateKeys into an archivable master-data-lines table. SetChildTables adds no
 * further tables. AfterUpdateTable acts only for the version pair 1.43 to 1.44. For that pair it
 * lists header codes with GetCodes, loads each item details document, copies a user field into the
 * Remarks column on every revision line and saves the document.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Resource;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Documents.ItemDetails;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    [TableInstall]
    public partial class ItemDetailsRevisionsTable : UDOManager
    {
        /// <summary>
        /// Passes the connection to UDOManager; the class keeps no state of its own, and the later
        /// steps rely on the inherited Token.
        /// </summary>
        public ItemDetailsRevisionsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds the table description that UDOManager installs. The name and code constants are
        /// declared in another part of this partial class.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // Fields are built first so the finished column list can go straight into the UDOTable
            // constructor.
            List<IUDOField> fields = CreateFields();

            // bott_MasterDataLines makes this a lines table of a master-data object rather than a
            // standalone table.
            IUDOTable udoTable = new UDOTable(fields, ROW_TABLE_REVISIONS_NAME, ROW_TABLE_REVISION_DESCRIPTION,
                BoUTBTableType.bott_MasterDataLines, CreateKeys());
            // The registered UDO name is the same constant as the table name, so object and table
            // are found under one identifier.
            udoTable.RegisteredUDOName = ROW_TABLE_REVISIONS_NAME;
            udoTable.RegisteredUDOCode = ROW_TABLE_REVISION_DEFAULT_CODE;
            // Archiving is switched on, and rows are archived into the table named on the next
            // line.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.ArchiveTableName = "DORBEFEN_AIDT1";

            return udoTable;
        }

        /// <summary>
        /// Returns a list with a single key entry.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            var keys = new List<IUDOTableKey>();
            // The key is named "Index" on this table and spans the Code and ParentItemCode columns
            // together, so it covers the pair rather than either column alone.
            IUDOTableKey key = new UDOTableKey("Index", ROW_TABLE_REVISIONS_NAME, "Code", "ParentItemCode");
            keys.Add(key);

            return keys;
        }
        /// <summary>
        /// Returns the column definitions in the order they are added. Flag columns are
        /// one-character alpha fields, quantities are floats with the quantity subtype, and counts
        /// of days or levels are numeric fields of size 10.
        /// </summary>
        private List<IUDOField> CreateFields()
        {

            // Starts empty, and each block below appends exactly one column.
            var fields = new List<IUDOField>();

            // Code is limited to 20 characters and forms the first half of the table key.
            IUDOField codeField = new UDOTableField();
            codeField.SetName("Code");
            codeField.SetDescription("Code");
            codeField.SetEditSize(20);
            codeField.SetType(BoFieldTypes.db_Alpha);
            fields.Add(codeField);

            // ParentItemCode allows 50 characters, more than Code, and forms the second half of
            // the key.
            IUDOField parentItemCodeField = new UDOTableField();
            parentItemCodeField.SetName("ParentItemCode");
            parentItemCodeField.SetDescription("Parent Item Code");
            parentItemCodeField.SetEditSize(50);
            parentItemCodeField.SetType(BoFieldTypes.db_Alpha);
            fields.Add(parentItemCodeField);

            IUDOField descriptionField = new UDOTableField();
            descriptionField.SetName("Description");
            descriptionField.SetDescription("Description");
            descriptionField.SetEditSize(200);
            descriptionField.SetType(BoFieldTypes.db_Alpha);
            fields.Add(descriptionField);

            IUDOField statusField = new UDOTableField();
            statusField.SetName("Status");
            statusField.SetDescription("Status");
            statusField.SetEditSize(20);
            statusField.SetType(BoFieldTypes.db_Alpha);
            fields.Add(statusField);

            // ValidFrom and ValidTo are plain date columns with no default, so a revision may have
            // no validity range set.
            IUDOField validFromField = new UDOTableField();
            validFromField.SetName("ValidFrom");
            validFromField.SetDescription("Valid From");
            validFromField.SetType(BoFieldTypes.db_Date);
            fields.Add(validFromField);

            IUDOField validToField = new UDOTableField();
            validToField.SetName("ValidTo");
            validToField.SetDescription("Valid To");
            validToField.SetType(BoFieldTypes.db_Date);
            fields.Add(validToField);

            // Remarks is a memo column with no edit size. This is the column that AfterUpdateTable
            // fills during the 1.43 to 1.44 upgrade.
            IUDOField revRemarksField = new UDOTableField();
            revRemarksField.SetName("Remarks");
            revRemarksField.SetDescription("Remarks");
            revRemarksField.SetType(BoFieldTypes.db_Memo);
            fields.Add(revRemarksField);

            // Default starts as "N" on new rows.
            IUDOField defaultField = new UDOTableField();
            defaultField.SetName("Default");
            defaultField.SetDescription("Default Revision");
            defaultField.SetType(BoFieldTypes.db_Alpha);
            defaultField.SetEditSize(1);
            defaultField.DefaultValue = "N";
            fields.Add(defaultField);

            // IsCostingDefault has no default value, unlike Default, so new rows leave it unset.
            IUDOField isCostingDefaultField = new UDOTableField();
            isCostingDefaultField.SetName("IsCostingDefault");
            isCostingDefaultField.SetDescription("Is Costing Default");
            isCostingDefaultField.SetType(BoFieldTypes.db_Alpha);
            isCostingDefaultField.SetEditSize(1);
            fields.Add(isCostingDefaultField);
            ////MRP
            UDOTableField isMrpDefaultField = new UDOTableField();
            // IsMrpDefault is declared as the concrete UDOTableField, but it is set up the same
            // way as the IUDOField flags and also has no default value.
            isMrpDefaultField.SetName("IsMrpDefault");
            isMrpDefaultField.SetDescription("Is MRP Default");
            isMrpDefaultField.SetType(BoFieldTypes.db_Alpha);
            isMrpDefaultField.SetEditSize(1);
            fields.Add(isMrpDefaultField);

            // ILeadTime is stored as text of up to 9 characters. LeadTime and
            // InternalLeadTimeTransfer further down are numeric.
            IUDOField iLeadTimeField = new UDOTableField();
            iLeadTimeField.SetName("ILeadTime");
            iLeadTimeField.SetDescription("Internal Lead Time");
            iLeadTimeField.SetType(BoFieldTypes.db_Alpha);
            iLeadTimeField.SetEditSize(9);
            fields.Add(iLeadTimeField);

            IUDOField matPhantomField = new UDOTableField();
            matPhantomField.SetName("MatPhantom");
            matPhantomField.SetDescription("Material Phantom");
            matPhantomField.SetType(BoFieldTypes.db_Alpha);
            matPhantomField.SetEditSize(1);
            matPhantomField.DefaultValue = "N";
            fields.Add(matPhantomField);

            // MinStock, MaxStock and ReqStock use the quantity subtype, so they take decimal
            // quantities rather than whole numbers.
            IUDOField minStockField = new UDOTableField();
            minStockField.SetName("MinStock");
            minStockField.SetDescription("Min Stock Quantity");
            minStockField.SetType(BoFieldTypes.db_Float);
            minStockField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(minStockField);

            IUDOField maxStockField = new UDOTableField();
            maxStockField.SetName("MaxStock");
            maxStockField.SetDescription("Max Stock Quantity");
            maxStockField.SetType(BoFieldTypes.db_Float);
            maxStockField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(maxStockField);

            IUDOField reqStockField = new UDOTableField();
            reqStockField.SetName("ReqStock");
            reqStockField.SetDescription("Required Stock Quantity");
            reqStockField.SetType(BoFieldTypes.db_Float);
            reqStockField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(reqStockField);

            // ManagInvByWhs starts as "N" on new rows.
            UDOTableField managInvByWhsField = new UDOTableField();
            managInvByWhsField.SetName("ManagInvByWhs");
            managInvByWhsField.SetDescription("Manage Inventory By Warehouse");
            managInvByWhsField.SetType(BoFieldTypes.db_Alpha);
            managInvByWhsField.SetEditSize(1);
            managInvByWhsField.DefaultValue = "N";
            fields.Add(managInvByWhsField);

            IUDOField planningMethodField = new UDOTableField();
            planningMethodField.SetName("PlanningMethod");
            planningMethodField.SetDescription("Planning Method");
            planningMethodField.SetType(BoFieldTypes.db_Alpha);
            planningMethodField.SetEditSize(20);
            fields.Add(planningMethodField);

            IUDOField procurementMethodField = new UDOTableField();
            procurementMethodField.SetName("ProcurementMethod");
            procurementMethodField.SetDescription("ProcurementMethod");
            procurementMethodField.SetType(BoFieldTypes.db_Alpha);
            procurementMethodField.SetEditSize(20);
            fields.Add(procurementMethodField);

            // OrderInterval is numeric with size 10, the same shape as LeadTime and ToleranceDays
            // below.
            IUDOField orderIntervalField = new UDOTableField();
            orderIntervalField.SetName("OrderInterval");
            orderIntervalField.SetDescription("Order Interval");
            orderIntervalField.SetType(BoFieldTypes.db_Numeric);
            orderIntervalField.SetEditSize(10);
            fields.Add(orderIntervalField);

            IUDOField orderMultipleField = new UDOTableField();
            orderMultipleField.SetName("OrderMultiple");
            orderMultipleField.SetDescription("Order Multiple");
            orderMultipleField.SetType(BoFieldTypes.db_Float);
            orderMultipleField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(orderMultipleField);

            IUDOField leadTimeField = new UDOTableField();
            leadTimeField.SetName("LeadTime");
            leadTimeField.SetDescription("Lead Time");
            leadTimeField.SetType(BoFieldTypes.db_Numeric);
            leadTimeField.SetEditSize(10);
            fields.Add(leadTimeField);

            IUDOField toleranceDaysField = new UDOTableField();
            toleranceDaysField.SetName("ToleranceDays");
            toleranceDaysField.SetDescription("Tolerance Days");
            toleranceDaysField.SetType(BoFieldTypes.db_Numeric);
            toleranceDaysField.SetEditSize(10);
            fields.Add(toleranceDaysField);

            IUDOField minOrderQtyField = new UDOTableField();
            minOrderQtyField.SetName("MinOrderQty");
            minOrderQtyField.SetDescription("Mininum Order Quantity");
            minOrderQtyField.SetType(BoFieldTypes.db_Float);
            minOrderQtyField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(minOrderQtyField);

            IUDOField maxOrderQtyField = new UDOTableField();
            maxOrderQtyField.SetName("MaxOrderQty");
            maxOrderQtyField.SetDescription("Maximum Order Quantity");
            maxOrderQtyField.SetType(BoFieldTypes.db_Float);
            maxOrderQtyField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(maxOrderQtyField);

            // ForcePrimaryDemand and UseItmPerPurchUnit are one-character flags that both start as
            // "N".
            UDOTableField forcePrimaryDemandField = new UDOTableField();
            forcePrimaryDemandField.SetName("ForcePrimaryDemand");
            forcePrimaryDemandField.SetDescription("Force Primary Demand");
            forcePrimaryDemandField.SetType(BoFieldTypes.db_Alpha);
            forcePrimaryDemandField.SetEditSize(1);
            forcePrimaryDemandField.DefaultValue = "N";
            fields.Add(forcePrimaryDemandField);

            UDOTableField useItmPerPurchUnitField = new UDOTableField();
            useItmPerPurchUnitField.SetName("UseItmPerPurchUnit");
            useItmPerPurchUnitField.SetDescription("Use Items per Purchase Unit as Order");
            useItmPerPurchUnitField.SetType(BoFieldTypes.db_Alpha);
            useItmPerPurchUnitField.SetEditSize(1);
            useItmPerPurchUnitField.DefaultValue = "N";
            fields.Add(useItmPerPurchUnitField);

            // The column name is InternalLeadTimeTransfer even though the variable is
            // iLeadTimeTransField; only the string passed to SetName reaches the table.
            IUDOField iLeadTimeTransField = new UDOTableField();
            iLeadTimeTransField.SetName("InternalLeadTimeTransfer");
            iLeadTimeTransField.SetDescription("Internal Lead Time Transfer");
            iLeadTimeTransField.SetType(BoFieldTypes.db_Numeric);
            iLeadTimeTransField.SetEditSize(10);
            fields.Add(iLeadTimeTransField);

            // PlanerI and PlanerII are both numeric with size 10 and have no default.
            UDOTableField planerIField = new UDOTableField();
            planerIField.SetName("PlanerI");
            planerIField.SetDescription("Planer I Level");
            planerIField.SetType(BoFieldTypes.db_Numeric);
            planerIField.SetEditSize(10);
            fields.Add(planerIField);

            UDOTableField planerIIField = new UDOTableField();
            planerIIField.SetName("PlanerII");
            planerIIField.SetDescription("Planer II Level");
            planerIIField.SetType(BoFieldTypes.db_Numeric);
            planerIIField.SetEditSize(10);
            fields.Add(planerIIField);

            // ILeadTimeScope defaults to "P", not "N" like the other one-character flags.
            UDOTableField iLeadTimeScopeField = new UDOTableField();
            iLeadTimeScopeField.SetName("ILeadTimeScope");
            iLeadTimeScopeField.SetDescription("Internal Lead Time Scope");
            iLeadTimeScopeField.SetType(BoFieldTypes.db_Alpha);
            iLeadTimeScopeField.SetEditSize(1);
            iLeadTimeScopeField.DefaultValue = "P";
            fields.Add(iLeadTimeScopeField);

            // ComponentWH is one character and defaults to "B".
            UDOTableField componentWHField = new UDOTableField();
            componentWHField.SetName("ComponentWH");
            componentWHField.SetDescription("Component Warehouse");
            componentWHField.SetType(BoFieldTypes.db_Alpha);
            componentWHField.SetEditSize(1);
            componentWHField.DefaultValue = "B";
            fields.Add(componentWHField);
            // The returned list contains every column above, in the order they were added.
            return fields;
        }

        /// <summary>
        /// No child tables are registered for this lines table.
        /// </summary>
        protected override void SetChildTables()
        {    
        }

        /// <summary>
        /// Does work only for one exact upgrade step. Any other version pair, including a jump that
        /// passes over 1.43 to 1.44, leaves the data as it is.
        /// </summary>
        public override void AfterUpdateTable(double current_version, double Final_Version, object Obj)
        {
            // Both versions are compared exactly as doubles, so only the literal pair 1.43 and
            // 1.44 takes this branch.
            if (current_version == 1.43 && Final_Version == 1.44)
            {
                // An empty code list means no document is loaded or saved.
                var itemDetailsCodeList = GetCodes();
                foreach (var itemDetailsCode in itemDetailsCodeList)
                {
                    // Each code gets a fresh item details document from the factory, which uses
                    // the inherited Token.
                    var itemDetailsDoc = UdoFactoryClass.CreateDocument(Token, ObjectTypes.PF_ITEMDETAILS_UDO_API) as IItemDetails;
                    // Loads the header and its revision lines so that the Revisions collection
                    // below reflects the stored rows.
                    itemDetailsDoc.GetByKey(itemDetailsCode);

                    //Set missing remarks field
                    for (var i = 0; i < itemDetailsDoc.Revisions.Count; i++)
                    {
                        // SetCurrentLine moves the revision cursor, so the reads and writes on the
                        // next lines affect line i only.
                        itemDetailsDoc.Revisions.SetCurrentLine(i);
                        // Lines where U_RemarksRevisions is null or empty are skipped, which
                        // leaves any value already in U_Remarks unchanged.
                        if (!string.IsNullOrEmpty(itemDetailsDoc.Revisions.UDFItems.Item("U_RemarksRevisions").Value))
                        {
                            // For example, a line whose U_RemarksRevisions holds "rework" gets
                            // U_Remarks set to "rework" as well.
                            itemDetailsDoc.Revisions.U_Remarks = itemDetailsDoc.Revisions.UDFItems.Item("U_RemarksRevisions").Value;
                        }
                    }
                    // Saves once per document after all of its lines have been visited. The save
                    // happens even when no line was changed.
                    itemDetailsDoc.Update();
                }
            }
        }

        private List<string> GetCodes()
        {
            List<string> itemDetailsCodeList = new List<string>();
            // The query is described through SimpleTableName and the result and where field
            // setters, and then executed with the Token.
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OIDT";
            queryManager.SetSimpleResultFields(new[] { "Code" });
            queryManager.SetSimpleWhereFields(new[] { "ItemCode" });
            // The using block disposes the recordset even if reading a row throws.
            using (var recordset = queryManager.ExecuteSimpleParameters(Token))
            {
                // Starts at the first row; on an empty result EoF is already true and the loop
                // does not run.
                recordset.MoveFirst();
                while (!recordset.EoF)
                {
                    itemDetailsCodeList.Add(recordset.Fields.Item(0).Value.ToString());
                    recordset.MoveNext();
                }
                // Returns from inside the using block, so the recordset is disposed once the list
                // has been built.
                return itemDetailsCodeList;
            }
        }
    }
}
