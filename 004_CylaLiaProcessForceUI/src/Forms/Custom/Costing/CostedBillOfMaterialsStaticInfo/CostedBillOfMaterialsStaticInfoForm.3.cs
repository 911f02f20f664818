/*
 * Displays the settings that a costed bill of materials was saved with. InitializeForm only
 * freezes, shows and unfreezes the form. A caller then passes the opened form and a
 * SavedCostedBomConfiguration to the static LoadConfiguration. That method copies ten values into
 * the form's user data sources: warehouse and routing codes, quantity, two batch sizes, yield and
 * four usage flags. Every wrapper is fetched before any value is written and released afterwards.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsStaticInfo
{
    [LoadForm(@"UI/Forms/Custom/Costing/CostedBillOfMaterialsStaticInfo/CostedBillOfMaterialsStaticInfoForm.xml", new[] { "CBOMStatic" }, RequiredLicenceType.Costing, RequiredLicenceType.None)]
    internal class CostedBillOfMaterialsStaticInfoForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsStaticInfoForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // The form must already hold user data sources with these ten ids, because all of them are
        // looked up before the first value is set.
        public static void LoadConfiguration(SAPbouiCOM.Form form, SavedCostedBomConfiguration configuration)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

            SAPbouiCOM.UserDataSource whsCodeDataSource = userDataSources.Item("WhsCode");
            SAPbouiCOM.UserDataSource rtgCodeDataSource = userDataSources.Item("RtgCode");
            SAPbouiCOM.UserDataSource quantityDataSource = userDataSources.Item("Quantity");
            SAPbouiCOM.UserDataSource batchSizeDataSource = userDataSources.Item("BatchSize");
            SAPbouiCOM.UserDataSource ccBatchSizeDataSource = userDataSources.Item("CCBtchSize");
            SAPbouiCOM.UserDataSource yieldDataSource = userDataSources.Item("Yield");
            SAPbouiCOM.UserDataSource wereRmCostDataSource = userDataSources.Item("WereRMCost");
            SAPbouiCOM.UserDataSource wasFGUsedDataSource = userDataSources.Item("WasFGUsed");
            SAPbouiCOM.UserDataSource wereCpCostDataSource = userDataSources.Item("WereCPCost");
            SAPbouiCOM.UserDataSource wereScCostDataSource = userDataSources.Item("WereSCCost");

            try
            {
                // The warehouse and routing codes are copied unchanged as strings.
                whsCodeDataSource.ValueEx = configuration.WarehouseCode;
                rtgCodeDataSource.ValueEx = configuration.RoutingCode;
                // Numbers are written with the invariant culture, so fractions use a point. A
                // quantity of 2.5 is stored as "2.5" even where the user's culture writes "2,5".
                quantityDataSource.ValueEx = Convert.ToString(configuration.Quantity, System.Globalization.CultureInfo.InvariantCulture);
                batchSizeDataSource.ValueEx = Convert.ToString(configuration.BatchSize, System.Globalization.CultureInfo.InvariantCulture);
                ccBatchSizeDataSource.ValueEx = Convert.ToString(configuration.CostCategoryBatchSize, System.Globalization.CultureInfo.InvariantCulture);
                yieldDataSource.ValueEx = Convert.ToString(configuration.Yield, System.Globalization.CultureInfo.InvariantCulture);
                // Each of the four flags becomes "Y" for true and "N" for false.
                wereRmCostDataSource.ValueEx = configuration.WereRealRawMaterialsCostsUsed ? "Y" : "N";
                wasFGUsedDataSource.ValueEx = configuration.WasFinalGoodRelatedBatchSizeUsed ? "Y" : "N";
                wereCpCostDataSource.ValueEx = configuration.WereOwnCoproductsCostsUsed ? "Y" : "N";
                wereScCostDataSource.ValueEx = configuration.WereOwnScrapCostsUsed ? "Y" : "N";
            }
            finally
            {

                // The wrappers are released in reverse order of lookup, ending with
                // userDataSources and dataSource. An exception while writing values still passes
                // through this block and then reaches the caller.
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wereScCostDataSource);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wereCpCostDataSource);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wasFGUsedDataSource);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wereRmCostDataSource);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(yieldDataSource);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ccBatchSizeDataSource);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSizeDataSource);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(quantityDataSource);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rtgCodeDataSource);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(whsCodeDataSource);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);

            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }
    }
}
