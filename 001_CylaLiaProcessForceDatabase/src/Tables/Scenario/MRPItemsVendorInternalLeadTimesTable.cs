/*
 * Defines a master-data-lines user table registered as UDO DORBEFEN_SCE32, with archiving to
 * DORBEFEN_ASCE32. Its rows carry an item code, revision, card code and address, together with an
 * internal lead time and that value's Cust flag. CreateUDOTable wraps the list from
 * CreateFieldsForTable, and SetChildTables attaches no child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    [TableInstall]
    public class MRPItemsVendorInternalLeadTimesTable : UDOManager
    {
        public MRPItemsVendorInternalLeadTimesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // Table name, UDO name and UDO code share one literal, so they must be changed
            // together.
            var table = new UDOTable(fields, "DORBEFEN_SCE32", TableDescription,
                BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = "DORBEFEN_SCE32",
                RegisteredUDOCode = "DORBEFEN_SCE32",
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_ASCE32",
            };

            return table;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds six fields in Add order. It reuses one variable, so each block needs a fresh
        /// UDOTableField.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            IUDOField field;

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

            field = new UDOTableField();
            field.SetName("CardCode");
            field.SetDescription("Card Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Address");
            field.SetDescription("Address");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

            // The one-character CustILeadTime flag defaults to "N" and accompanies the ILeadTime
            // value after it.
            field = new UDOTableField();
            field.SetName("CustILeadTime");
            field.SetDescription("Custom ILeadTime");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            // ILeadTime here is text limited to 9 characters, while the column of the same name in
            // DORBEFEN_SCE3 allows 10. A 10-character value taken from that table would not fit
            // this one.
            field = new UDOTableField();
            field.SetName("ILeadTime");
            field.SetDescription("Internal Lead Time");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(9);
            fields.Add(field);

            return fields;
        }
    }
}
