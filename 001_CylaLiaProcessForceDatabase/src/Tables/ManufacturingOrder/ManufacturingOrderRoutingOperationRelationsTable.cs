/*
 * Defines a document-lines table that links a manufacturing order's routing operations to one
 * another. UDOManager's CreateUDOTable hook builds the definition from two columns and a key list.
 * It registers the definition under this partial class's TableName and ObjectCode and turns
 * archiving on. SetChildTables is empty, so nothing is nested below this table.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;


namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall()]
    public partial class ManufacturingOrderRoutingOperationRelationsTable : UDOManager
    {

        public ManufacturingOrderRoutingOperationRelationsTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Returns an empty list, so the table is created with no user keys or indexes; a
        /// UDOTableKey added here would be passed straight into the UDOTable constructor.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keysCollection = new List<IUDOTableKey>();

            return keysCollection;
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldCollection = new List<IUDOField>();

            // BaseLine is a numeric line reference of at most 10 digits.
            IUDOField field = new UDOTableField();
            field.SetName("BaseLine");
            field.SetDescription("Base Operation Line");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            fieldCollection.Add(field);

            field = new UDOTableField();
            
            // POprLine holds the parent line as alpha text of up to 20 characters rather than a
            // number, so comparing it with BaseLine needs a conversion.
            field.SetName("POprLine");
            field.SetDescription("Parent Operation Line");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fieldCollection.Add(field);

          

            return fieldCollection;
        }

        protected override void SetChildTables(){}

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldColl;
            fieldColl = this.CreateFieldsForTable();
            UDOTable resourceChangeIntervalsTab;
            // Unlike the attachments table, this overload also takes a key list, which is empty
            // here.
            resourceChangeIntervalsTab = new UDOTable(fieldColl, TableName, TableDescription, BoUTBTableType.bott_DocumentLines, this.CreateKeysCollection());

            resourceChangeIntervalsTab.RegisteredUDOName = TableName;
            resourceChangeIntervalsTab.RegisteredUDOCode = ObjectCode;
            // Archiving is on, with a fixed archive table name; renaming that string changes which
            // archive table this definition points to.
            resourceChangeIntervalsTab.CanArchive = BoYesNoEnum.tYES;
            resourceChangeIntervalsTab.ArchiveTableName = "DORBEFEN_AMOR20";

            return resourceChangeIntervalsTab;

        }
    }
}
