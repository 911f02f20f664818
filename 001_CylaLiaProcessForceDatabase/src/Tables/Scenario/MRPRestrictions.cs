/*
 * Defines a master-data-lines user table registered as UDO DORBEFEN_SCE2, with archiving to
 * DORBEFEN_ASCE2. Its rows carry a Code, an ObjectCode and a numeric DocEntry, along with a
 * Selected flag and a one-character BpType. CreateUDOTable wraps the list from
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
    public class MRPRestrictions : UDOManager
    {

        public MRPRestrictions(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // Table name, UDO name and UDO code are the same literal and have to change together.
            var table = new UDOTable(fields, "DORBEFEN_SCE2", TableDescription,
                BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = "DORBEFEN_SCE2",
                RegisteredUDOCode = "DORBEFEN_SCE2",
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_ASCE2",
            };

            return table;
        }

        protected override void SetChildTables()
        {

        }

        /// <summary>
        /// Builds five fields in Add order, creating a new UDOTableField before configuring each
        /// column.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            IUDOField field;

            field = new UDOTableField();
            field.SetName("Code");
            field.SetDescription("Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("ObjectCode");
            field.SetDescription("Object Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

            // DocEntry is numeric with edit size 11, while Code and ObjectCode are 50-character
            // text.
            field = new UDOTableField();
            field.SetName("DocEntry");
            field.SetDescription("DocEntry");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fields.Add(field);

            // Selected defaults to "N" here, whereas the Selected column in DORBEFEN_SCE3 defaults
            // to "Y".
            field = new UDOTableField();
            field.SetName("Selected");
            field.SetDescription("Selected");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            // BpType has neither a default nor a valid-value list, so this definition accepts any
            // single character.
            field = new UDOTableField();
            field.SetName("BpType");
            field.SetDescription("BP Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            return fields;
        }
    }
}
