/*
 * Shows the settings of a saved costed bill of materials configuration. InitializeForm only
 * freezes the form and then reveals it. Callers then pass the form and a
 * SavedCostedBomConfiguration to the static LoadConfiguration method. That method copies two
 * codes, four numbers and four flags into user data sources whose IDs are kept in the nested
 * Header class. Numbers are written with the invariant culture and flags as Y or N, so what the
 * form holds does not depend on the user's regional settings.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsStaticInfo
{
    /// <summary>
    /// Links this initializer to its XML layout and the CBOMStatic form type, and requires a
    /// DynamicCosting licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostedBillOfMaterialsStaticInfo/CostedBillOfMaterialsStaticInfoForm.xml", new string[] { "CBOMStatic" }, RequiredLicenceType.DynamicCosting)]
    internal class CostedBillOfMaterialsStaticInfoForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsStaticInfoForm(Application application) : base(application) { }
        // Freezes the form; any exception is shown and registered, and the finally always shows
        // and unfreezes the form.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Static, so it can fill a form that is already open. All ten Header data sources must
        // exist in the form XML, because each one is looked up before any value is written.
        public static void LoadConfiguration(Form form, SavedCostedBomConfiguration configuration)
        {
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource warehouseUi = userDataSources.Item(DataSources.UserDataSources.Header.WarehouseCode);
            UserDataSource routingUi = userDataSources.Item(DataSources.UserDataSources.Header.RoutingCode);
            UserDataSource quantityUi = userDataSources.Item(DataSources.UserDataSources.Header.Quantity);
            UserDataSource batchSizeUi = userDataSources.Item(DataSources.UserDataSources.Header.BatchSize);
            UserDataSource costingBatchSizeUi = userDataSources.Item(DataSources.UserDataSources.Header.CostingBatchSize);
            UserDataSource yieldUi = userDataSources.Item(DataSources.UserDataSources.Header.Yield);
            UserDataSource usedRealRmCosts = userDataSources.Item(DataSources.UserDataSources.Header.UsedRealRmCosts);
            UserDataSource usedFGBatchsize = userDataSources.Item(DataSources.UserDataSources.Header.UsedFGBatchsize);
            UserDataSource wereCpCosts = userDataSources.Item(DataSources.UserDataSources.Header.WereCpCosts);
            UserDataSource wereScCosts = userDataSources.Item(DataSources.UserDataSources.Header.WereScCosts);
            try
            {
                // Warehouse and routing codes are copied as strings without conversion.
                warehouseUi.ValueEx = configuration.WarehouseCode;
                routingUi.ValueEx = configuration.RoutingCode;
                // The invariant culture keeps the decimal point fixed: a Quantity of 12.5 becomes
                // "12.5" even under a locale that writes "12,5". BatchSize, CostCategoryBatchSize
                // and Yield follow the same rule.
                quantityUi.ValueEx = Convert.ToString(configuration.Quantity, CultureInfo.InvariantCulture);
                batchSizeUi.ValueEx = Convert.ToString(configuration.BatchSize, CultureInfo.InvariantCulture);
                costingBatchSizeUi.ValueEx = Convert.ToString(configuration.CostCategoryBatchSize, CultureInfo.InvariantCulture);
                yieldUi.ValueEx = Convert.ToString(configuration.Yield, CultureInfo.InvariantCulture);
                // Each boolean is stored as "Y" when true and "N" when false.
                usedRealRmCosts.ValueEx = configuration.WereRealRawMaterialsCostsUsed ? "Y" : "N";
                usedFGBatchsize.ValueEx = configuration.WasFinalGoodRelatedBatchSizeUsed ? "Y" : "N";
                wereCpCosts.ValueEx = configuration.WereOwnCoproductsCostsUsed ? "Y" : "N";
                wereScCosts.ValueEx = configuration.WereOwnScrapCostsUsed ? "Y" : "N";
            }
            finally
            {
                // Wrappers are released in reverse order of lookup inside a finally, so they are
                // freed even if an assignment throws.
                Memory.ReleaseComObject(wereScCosts);
                Memory.ReleaseComObject(wereCpCosts);
                Memory.ReleaseComObject(usedFGBatchsize);
                Memory.ReleaseComObject(usedRealRmCosts);
                Memory.ReleaseComObject(yieldUi);
                Memory.ReleaseComObject(costingBatchSizeUi);
                Memory.ReleaseComObject(batchSizeUi);
                Memory.ReleaseComObject(quantityUi);
                Memory.ReleaseComObject(routingUi);
                Memory.ReleaseComObject(warehouseUi);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }
        #region Classes

        internal class Controls
        {
            public Controls() { }
        }
        internal class DataSources
        {
            public DataSources() { }
            internal class UserDataSources
            {
                public UserDataSources() { }
                internal class Header
                {
                    /// <summary>
                    /// IDs of the user data sources filled by LoadConfiguration. They must match
                    /// the data source IDs in the form XML, and several differ from the
                    /// configuration property names, such as CCBtchSize for CostCategoryBatchSize.
                    /// </summary>
                    public const string WarehouseCode = "WhsCode";
                    public const string RoutingCode = "RtgCode";
                    public const string Quantity = "Quantity";
                    public const string BatchSize = "BatchSize";
                    public const string CostingBatchSize = "CCBtchSize";
                    public const string Yield = "Yield";
                    public const string UsedRealRmCosts = "WereRMCost";
                    public const string UsedFGBatchsize = "WasFGUsed";
                    public const string WereCpCosts = "WereCPCost";
                    public const string WereScCosts = "WereSCCost";

                    public Header() { }
                }
            }
        }
        #endregion
    }
}
