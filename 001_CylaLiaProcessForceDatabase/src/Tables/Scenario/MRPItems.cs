/*
 * Defines the columns of a master-data-lines user table and registers it as a UDO under the same
 * code, with archiving into a separate table. Each row holds an item code and revision plus
 * planning settings. CreateUDOTable calls CreateFieldsForTable and wraps the returned list in a
 * UDOTable, taking the description from the inherited TableDescription. SetChildTables adds
 * nothing, so the UDO has no child tables. Most settings are pairs: a one-character Cust flag that
 * defaults to "N", followed by the value column it accompanies.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    /// <summary>
    /// The class supplies its table definition only through the two overrides; the constructor just
    /// hands the connection to UDOManager.
    /// </summary>
    [TableInstall]
    public class MRPItems : UDOManager
    {

        public MRPItems(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // The same literal is the table name, the registered UDO name and the UDO code, so a
            // rename has to change all three together. bott_MasterDataLines sets the table type,
            // and archived rows go to DORBEFEN_ASCE3.
            var table = new UDOTable(fields, "DORBEFEN_SCE3", TableDescription,
                BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = "DORBEFEN_SCE3",
                RegisteredUDOCode = "DORBEFEN_SCE3",
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_ASCE3",
            };

            return table;
        }

        /// <summary>
        /// The empty override leaves this UDO without child tables.
        /// </summary>
        protected override void SetChildTables()
        {

        }

        /// <summary>
        /// Returns the fields in the order they are added. One local variable is reused for every
        /// column, so each block must begin with a new UDOTableField; otherwise the setters would
        /// change the field object already in the list.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            IUDOField field;

            // ItemCode is text of up to 50 characters. Revision, below, allows 20; its size is set
            // before its type, which does not change the result.
            field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Revision");
            field.SetDescription("Revision");
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Alpha);
            fields.Add(field);

            // Selected defaults to "Y", unlike the Cust flags, which all default to "N".
            field = new UDOTableField();
            field.SetName("Selected");
            field.SetDescription("Selected");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "Y";
            fields.Add(field);

            // This is the first flag/value pair: a one-character CustPrcrMethod defaulting to "N",
            // then a 20-character ProcurementMethod with no default.
            field = new UDOTableField();
            field.SetName("CustPrcrMethod");
            field.SetDescription("Custom ProcurementMethod");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("ProcurementMethod");
            field.SetDescription("ProcurementMethod");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("CustComponentWH");
            field.SetDescription("Custom ComponentWH");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            // ComponentWH holds a single character and defaults to "B".
            field = new UDOTableField();
            field.SetName("ComponentWH");
            field.SetDescription("Component Warehouse");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "B";
            fields.Add(field);

            #region OrderMultiple

            field = new UDOTableField();
            field.SetName("CustOrderMultiple");
            field.SetDescription("Custom Order Multiple");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            // db_Float with the st_Quantity subtype stores OrderMultiple as a quantity-formatted
            // decimal with no default. MinOrderQty and MaxOrderQty below use the same type.
            field = new UDOTableField();
            field.SetName("OrderMultiple");
            field.SetDescription("Order Multiple");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);

            #endregion

            #region MinOrderQty

            field = new UDOTableField();
            field.SetName("CustMinOrderQty");
            field.SetDescription("Custom MinOrderQty");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("MinOrderQty");
            field.SetDescription("Mininum Order Quantity");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);

            #endregion

            #region MaxOrderQty

            field = new UDOTableField();
            field.SetName("CustMaxOrderQty");
            field.SetDescription("Custom MaxOrderQty");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("MaxOrderQty");
            field.SetDescription("Maximum Order Quantity");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);

            #endregion

            #region LeadTime

            field = new UDOTableField();
            field.SetName("CustLeadTime");
            field.SetDescription("Custom Lead Time");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            // LeadTime is numeric with edit size 10. The ILeadTime column further down is stored
            // as 10-character text instead, so the two cannot be compared as numbers without
            // conversion.
            field = new UDOTableField();
            field.SetName("LeadTime");
            field.SetDescription("Lead Time");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            fields.Add(field);

            #endregion

            #region ILeadTime

            field = new UDOTableField();
            field.SetName("CustILeadTime");
            field.SetDescription("Custom ILeadTime");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("ILeadTime");
            field.SetDescription("Internal Lead Time");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(10);
            fields.Add(field);

            #endregion

            #region ILeadTimeScope


            field = new UDOTableField();
            field.SetName("CustILeadTimeScope");
            field.SetDescription("Custom ILeadTime");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            // ILeadTimeScope is one character defaulting to "P", paired with the
            // CustILeadTimeScope flag above it.
            field = new UDOTableField();
            field.SetName("ILeadTimeScope");
            field.SetDescription("Internal Lead Time Scope");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "P";
            fields.Add(field);

            #endregion


            // VendorSelectionStrategy has no Cust flag. It is two characters and defaults to "DV".
            field = new UDOTableField();
            field.SetName("VendorSelectionStrategy");
            field.SetDescription("Vendor Selection Strategy");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(2);
            field.DefaultValue = "DV";
            fields.Add(field);

            #region CardCode

            field = new UDOTableField();
            field.SetName("CustCardCode");
            field.SetDescription("Custom Card Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            // CardCode allows 20 characters, the same size used for CardCode in the vendor
            // lead-time tables.
            field = new UDOTableField();
            field.SetName("CardCode");
            field.SetDescription("Card Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            #endregion


            #region OrderInterval

            field = new UDOTableField();
            field.SetName("CustOrderInterval");
            field.SetDescription("Custom Order Interval");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);
            // OrderInterval matches LeadTime's storage: numeric with edit size 10 and no default.
            field = new UDOTableField();
            field.SetName("OrderInterval");
            field.SetDescription("OrderInterval");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            fields.Add(field);

            #endregion
            return fields;
        }
    }
}
