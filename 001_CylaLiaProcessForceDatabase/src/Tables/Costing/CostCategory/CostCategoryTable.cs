/*
 * Defines a master-data user-defined object for cost categories and, after installation, seeds one
 * default record. CreateUDOTable builds the object from the header fields, find columns and unique
 * index returned by the private helpers, and adds permission settings. AfterInstall gets the
 * company service and then the general service for UdoCode. It adds a record with code "00000001",
 * reloads that record by the same code, fills in its cost code, translated name and flags, and
 * saves it. If any stage fails, an error is registered and the method returns, while the finally
 * block releases every COM object obtained so far.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.Costing.CostCategory
{
    [TableInstall(1)]
    public partial class CostCategoryTable : UDOManager
    {
        public CostCategoryTable(CylaLia.Core.Connection.IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Combines the fields, find columns and indexes from the three helper methods below into
        /// one descriptor, with the table name used for both the table and the registered object
        /// name.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // Permission entry for this object, grouped under DORBEFEN_SETUP; the 3 is passed through
            // to DocumentAuthorizationInfo as given.
            List<DocumentAuthorizationInfo> documentAuthorizationInfo =
                new List<DocumentAuthorizationInfo>();
            documentAuthorizationInfo.Add(
                new DocumentAuthorizationInfo(TableName, "Cost Categories", "DORBEFEN_SETUP",
                    SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 3, new[] { this.UdoCode }));
            // Create the UDOTable object and setting the parameters to it.
            IUDOTable udoTable = new UDOTable(this.GetHeaderFields(), this.GetFindColumns(), TableName,
                "Cost Category", SAPbobsCOM.BoUTBTableType.bott_MasterData, this.GetIndexes());
            udoTable.RegisteredUDOCode = this.UdoCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = this.ArchiveTableName;
            // Of these capability switches, only Delete, Find and Log are on; archiving,
            // cancelling, closing, year transfer and default form generation are off.
            udoTable.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            // Nests the per-object authorization entry under a top-level "CT_ProcessForce"
            // permission group.
            udoTable.Authorizations =
                new AuthorizationUDO("CT_ProcessForce", "Process Force", SAPbobsCOM.BoUPTOptions.bou_FullReadNone,
                    documentAuthorizationInfo);
            return udoTable;
        }

        public override void AfterInstall(double current_version, double Final_Version, object Obj)
        {
            // Declared before the try so the finally block can release whichever of these was
            // obtained before an early return.
            SAPbobsCOM.CompanyService companyService = null;
            SAPbobsCOM.GeneralService generalService = null;
            SAPbobsCOM.GeneralData generalData = null;
            SAPbobsCOM.GeneralDataParams generalDataParams = null;
            try
            {
                // Each stage has its own try with the same message and a return, so a failure
                // skips every later stage and still reaches the finally block.
                try
                {
                    companyService = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService();
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(
                        string.Format("Default cost category could not be added: {0}", ex.Message),
                        true, ex);
                    return;
                }

                try
                {
                    generalService = companyService.GetGeneralService(UdoCode);
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(
                        string.Format("Default cost category could not be added: {0}", ex.Message),
                        true, ex);
                    return;
                }

                try
                {
                    generalData = generalService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces
                        .gsGeneralData) as SAPbobsCOM.GeneralData;
                    // Only the key is set when adding, so the other fields start at their
                    // defaults, for example DfltCostPriceList as "1". The next block reloads this
                    // same "00000001" record and fills the rest.
                    generalData.SetProperty("Code", "00000001");
                    generalDataParams = generalService.Add(generalData);
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(
                        string.Format("Default cost category could not be added: {0}", ex.Message),
                        true, ex);
                    return;
                }

                try
                {
                    // Releases the Add result and the first data object before the variables are
                    // reassigned, so those COM references are not dropped unreleased.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(generalDataParams);
                    generalDataParams = null;
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(generalData);
                    generalData = null;
                    generalDataParams = generalService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces
                        .gsGeneralDataParams) as SAPbobsCOM.GeneralDataParams;
                    generalDataParams.SetProperty("Code", "00000001");
                    generalData = generalService.GetByParams(generalDataParams);
                    // "000" is three characters, which matches the edit size of CostCode. Because
                    // CostCode carries a unique index, no other category can reuse it.
                    generalData.SetProperty("U_CostCode", "000");
                    // The name comes from a translation key, so the stored text depends on the
                    // language active during install.
                    generalData.SetProperty("U_CostName", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CostCategory_DefaultCostName"));
                    generalData.SetProperty("U_Active", "Y");
                    generalData.SetProperty("U_Default", "Y");
                    // Nothing set on generalData is persisted until this Update call.
                    generalService.Update(generalData);
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(
                        string.Format("Default cost category could not be added: {0}", ex.Message),
                        true, ex);
                    return;
                }
            }
            finally
            {
                // Releases the objects in reverse order of acquisition, with the data objects
                // first and the company service last.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(generalData);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(generalDataParams);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(generalService);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(companyService);
            }
        }

        /// <summary>
        /// Declares no child tables, so the object consists of header rows only.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Field names are given without the "U_" prefix, while the find columns and AfterInstall
        /// refer to the same fields with it, for example "U_CostCode".
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> udoFields = new List<IUDOField>();

            IUDOField field1 = new UDOTableField();
            field1.SetName("CostCode");
            field1.SetDescription("Cost Code");
            field1.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field1.SetEditSize(3);
            udoFields.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("CostName");
            field2.SetDescription("Cost Name");
            field2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field2.SetEditSize(100);
            udoFields.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("Active");
            field3.SetDescription("Active");
            field3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Active and Default are one-character flags, and AfterInstall writes "Y" into both
            // for the seeded record.
            field3.SetEditSize(1);
            udoFields.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("Default");
            field4.SetDescription("Default");
            field4.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field4.SetEditSize(1);
            udoFields.Add(field4);

            // A three-character price list reference that starts at "1" when no value is given.
            UDOTableField DfltCostPriceList = new UDOTableField();
            DfltCostPriceList.SetName("DfltCostPriceList");
            DfltCostPriceList.SetDescription("Default Costing Details Price List");
            DfltCostPriceList.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            DfltCostPriceList.SetEditSize(3);
            DfltCostPriceList.DefaultValue = "1";
            udoFields.Add(DfltCostPriceList);


            return udoFields;
        }

        /// <summary>
        /// "Code" is the object's own key column; the other two search on user fields.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn column1 = new UDOFindColumn();
            column1.SetColumnAlias("Code");
            column1.SetColumnDescription("Code");
            findColumns.Add(column1);

            IUDOFindColumn column2 = new UDOFindColumn();
            column2.SetColumnAlias("U_CostCode");
            column2.SetColumnDescription("Cost Code");
            findColumns.Add(column2);

            IUDOFindColumn column3 = new UDOFindColumn();
            column3.SetColumnAlias("U_CostName");
            column3.SetColumnDescription("Cost Name");
            findColumns.Add(column3);

            return findColumns;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> udoTableKeys = new List<IUDOTableKey>();

            // The unique index on CostCode means two cost categories cannot share the same cost
            // code.
            UDOTableKey index1 = new UDOTableKey("Index", TableName, new[] { "CostCode" });
            index1.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTableKeys.Add(index1);

            return udoTableKeys;
        }
    }
}
