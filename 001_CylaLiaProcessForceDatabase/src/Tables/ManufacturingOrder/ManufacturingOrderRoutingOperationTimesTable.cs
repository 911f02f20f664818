/*
 * Defines the per-operation time tracking lines of a manufacturing order routing as a user-defined
 * document-lines table for the SAP Business One DI API. CreateUDOTable overrides UDOManager's
 * hook: it takes the column list from CreateFieldsForTable, registers the definition under this
 * partial class's TableName and ObjectCode, and sets each UDO capability flag explicitly. The
 * columns fall into three groups. The first holds actual, remaining and percent-complete figures
 * for run and setup time. The second holds five dimensions and a project code. The third holds
 * codes that tie a row to a resource times entry, a routing and an operation.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall()]
    public partial class ManufacturingOrderRoutingOperationTimesTable : UDOManager
    {
        /// <summary>
        /// Empty: these time lines have no child tables.
        /// </summary>
        protected override void SetChildTables(){}

        public ManufacturingOrderRoutingOperationTimesTable(IUIDIConnection connection)
            : base(connection)
        {
       
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldCollection = this.CreateFieldsForTable();

            UDOTable oprTimesUdoTable = new UDOTable(fieldCollection, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);

            oprTimesUdoTable.RegisteredUDOName = TableName;
            oprTimesUdoTable.RegisteredUDOCode = ObjectCode;

            // Logging, archiving, cancel, delete and close are enabled. Find is disabled, so the
            // client offers no find mode for this object.
            oprTimesUdoTable.CanLog = BoYesNoEnum.tYES; 
            oprTimesUdoTable.CanFind = BoYesNoEnum.tNO;
            oprTimesUdoTable.CanArchive = BoYesNoEnum.tYES;
            oprTimesUdoTable.CanCancel = BoYesNoEnum.tYES;
            oprTimesUdoTable.CanDelete = BoYesNoEnum.tYES;
            oprTimesUdoTable.CanClose = BoYesNoEnum.tYES;

            // No default form is generated and rows are not carried over in year transfer.
            oprTimesUdoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            oprTimesUdoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The archive table name is a fixed literal; changing it changes which archive table
            // this definition points to.
            oprTimesUdoTable.ArchiveTableName = "DORBEFEN_AMOR18";

            return oprTimesUdoTable;
        }

        /// <summary>
        /// Each time column is a float with the quantity subtype, so the values use the quantity
        /// decimal precision of the company rather than whole minutes. Field names are abbreviated,
        /// while the descriptions spell them out; other code that reads these columns uses the
        /// names.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        { 
            List<IUDOField> collection = new List<IUDOField>();
            IUDOField field = new UDOTableField();

            // Run time trio: actual, remaining and percent complete, stored as three separate
            // values rather than computed from each other here.
            field.SetName("ActualRunTime"); 
            field.SetDescription("ActualRunTime");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("RemainingRTime");
            field.SetDescription("RemainingRunTime");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            collection.Add(field);

            field = new UDOTableField();
            
            field.SetName("PercRTComplete");
            field.SetDescription("PercentageRunTimeComplete");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            collection.Add(field);

            
            field = new UDOTableField();
            // Setup time trio, parallel to the run time columns above.
            field.SetName("ActualSetpTime");
            field.SetDescription("ActualSetupTime");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("RemainingSTime");
            field.SetDescription("RemainingSetupTime");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("PercSTComplete");
            field.SetDescription("PercentageSetupTimeComplete");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            collection.Add(field);

            field = new UDOTableField();
            
            // Dimension1 to Dimension5 and Project are alpha columns at 254 characters, the
            // largest size SAP allows for an alpha user field.
            field.SetName("Dimension1");
            field.SetDescription("Dimension1");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(254);
            collection.Add(field);

            field = new UDOTableField();
            
            field.SetName("Dimension2");
            field.SetDescription("Dimension2");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(254);
            collection.Add(field);

            field = new UDOTableField();
            
            field.SetName("Dimension3");
            field.SetDescription("Dimension3");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(254);
            collection.Add(field);

            field = new UDOTableField();
            
            field.SetName("Dimension4");
            field.SetDescription("Dimension4");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(254);
            collection.Add(field);

            field = new UDOTableField();
            
            field.SetName("Dimension5");
            field.SetDescription("Dimension5");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(254);
            collection.Add(field);

            field = new UDOTableField();
            
            field.SetName("Project");
            field.SetDescription("Project");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(254);
            collection.Add(field);

            field = new UDOTableField();
            
            // Reference codes to other records are capped at 20 characters.
            field.SetName("RscTimesCode");
            field.SetDescription("ResourceTimesCode");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            field = new UDOTableField();
           
            field.SetName("RtgCode");
            field.SetDescription("RoutingCode");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            field = new UDOTableField();
            
            field.SetName("OprCode");
            field.SetDescription("Operation Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            
            field = new UDOTableField();
            
            // RtgOprCode is capped at 10 characters, half the size of the other codes, so longer
            // values will not fit.
            field.SetName("RtgOprCode");
            field.SetDescription("RoutingOperationCode");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(10);
            collection.Add(field);

         
            return collection;
        }
    }
}
