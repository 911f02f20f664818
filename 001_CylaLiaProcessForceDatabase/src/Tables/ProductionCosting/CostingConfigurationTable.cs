/*
 * Defines the costing configuration object "CT_PC_OCCF" and seeds it with one default record.
 * CreateUDOTable assembles five user fields and one find column into a master-data table with no
 * keys. It enables archive (into "CT_PC_ACCF"), close, find and log, while delete, cancel and
 * series management stay off. Three of the fields share the valid-value list from
 * CostAllocationMethods and default to "CA". AfterInstall then uses the general service for the
 * same object code to add record "00000001" holding those defaults, and releases the COM objects
 * it obtained.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Tools;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ProductionCosting
{
    [TableInstall]
    public partial class CostingConfigurationTable : UDOManager
    {
        public CostingConfigurationTable(IUIDIConnection connection)
            : base(connection)
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            var headerFields = CreateFieldsForHeaderTable();

            var aliases = CreateFindColumnsList();

            // This is the overload without a key list, so no extra index is created. The literal
            // "CT_PC_OCCF" here has to match the registered name and code below and the service
            // name used in AfterInstall.
            IUDOTable udo = new UDOTable(headerFields, aliases, "CT_PC_OCCF", HEADER_TABLE_NAME, BoUTBTableType.bott_MasterData);

            // Needs to be set in order to search for registeredUdo
            udo.RegisteredUDOName = "CT_PC_OCCF";
            udo.RegisteredUDOCode = "CT_PC_OCCF";

            udo.CanArchive = BoYesNoEnum.tYES;
            udo.CanCancel = BoYesNoEnum.tNO;
            udo.CanClose = BoYesNoEnum.tYES;
            udo.CanCreateDefaultForm = BoYesNoEnum.tNO;
            // Delete is disabled, so the seeded configuration record cannot be removed through the
            // object.
            udo.CanDelete = BoYesNoEnum.tNO;
            udo.CanFind = BoYesNoEnum.tYES;
            udo.CanLog = BoYesNoEnum.tYES;
            udo.CanYearTransfer = BoYesNoEnum.tNO;
            udo.ManageSeries = BoYesNoEnum.tNO;

            udo.ArchiveTableName = "CT_PC_ACCF";

            return udo;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> aliases = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();
            // Only the cost category code is offered as a search column.
            column.SetColumnAlias("U_CCtCode");
            column.SetColumnDescription("Cost Category Code");
            aliases.Add(column);

            return aliases;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> headerFields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("CCtCode");
            field.SetDescription("Cost category Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(8);
            headerFields.Add(field);

            field = new UDOTableField();
            field.SetName("OvHeadAM");
            field.SetDescription("Overhead Allocation Method");
            field.SetType(BoFieldTypes.db_Alpha);
            // A single-character field with no valid-value list; AfterInstall seeds it with "1".
            field.SetEditSize(1);
            headerFields.Add(field);

            field = new UDOTableField();
            field.SetName("CAMCoPrd");
            field.SetDescription("CAM CoProducts");
            field.SetType(BoFieldTypes.db_Alpha);
            // Size 2 fits the two-letter keys of CostAllocationMethods ("MA", "PL", "CA"). A
            // longer code added there would not fit this column.
            field.SetEditSize(2);
            // Each call to CostAllocationMethods builds a new dictionary, so the three fields do
            // not share one instance. The default "CA" is one of its keys.
            field.ValidValuesMD = CostAllocationMethods();
            field.DefaultValue = "CA";

            headerFields.Add(field);

            field = new UDOTableField();
            field.SetName("CAMRUScr");
            field.SetDescription("CAM ReUseable Scrap");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(2);
            field.ValidValuesMD = CostAllocationMethods();
            field.DefaultValue = "CA";

            headerFields.Add(field);

            field = new UDOTableField();
            field.SetName("CAMNUScr");
            field.SetDescription("CAM Non Useable Scrap");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(2);
            field.ValidValuesMD = CostAllocationMethods();
            field.DefaultValue = "CA";

            headerFields.Add(field);

            return headerFields;
        }

        protected override void SetChildTables()
        {

        }

        /// <summary>
        /// Runs after installation and adds one configuration row through the general service
        /// registered under "CT_PC_OCCF". The version arguments and Obj are not read.
        /// </summary>
        public override void AfterInstall(double current_version, double Final_Version, object Obj)
        {
            var companyService = ConnectionHolder.Company.GetCompanyService();
            var generalService = companyService.GetGeneralService("CT_PC_OCCF");
            var generalData = generalService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData) as GeneralData;

            try
            {
                // The record code "00000001" is fixed. The values repeat the defaults declared on
                // the fields, with "1" for the overhead allocation method.
                generalData.SetProperty("Code", "00000001");
                generalData.SetProperty("U_OvHeadAM", "1");
                generalData.SetProperty("U_CAMCoPrd", "CA");
                generalData.SetProperty("U_CAMRUScr", "CA");
                generalData.SetProperty("U_CAMNUScr", "CA");
                // The returned parameters object is released at once; only the added row is
                // needed.
                object generalDataParams = generalService.Add(generalData);
                Memory.ReleaseComObject(generalDataParams);
            }
            finally
            {
                // Once the try block is entered, these three objects are released whether or not
                // SetProperty or Add throws.
                Memory.ReleaseComObject(companyService);
                Memory.ReleaseComObject(generalService);
                Memory.ReleaseComObject(generalData);
            }
        }

        /// <summary>
        /// Maps each stored two-letter code to its display text: MA is "Manually", PL is "Price
        /// list" and CA is "Cost allocation".
        /// </summary>
        private Dictionary<string, string> CostAllocationMethods()
        {
            Dictionary<string, string> allocationMethods = new Dictionary<string, string>();
            allocationMethods.Add("MA", "Manually");
            allocationMethods.Add("PL", "Price list");
            allocationMethods.Add("CA", "Cost allocation");

            return allocationMethods;
        }
    }
}
