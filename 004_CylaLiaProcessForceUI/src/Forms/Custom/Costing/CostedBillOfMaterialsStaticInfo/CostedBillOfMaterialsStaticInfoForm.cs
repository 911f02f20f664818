/*
 * Sets up a form that shows the settings of a saved costed bill of materials, loaded from the XML
 * layout in its attribute and requiring the licence types listed there. InitializeForm only
 * freezes, shows and unfreezes the form, and logs and displays any failure. LoadConfiguration is
 * static and fills the form's user data sources from a saved configuration. Codes are copied as
 * they are, numbers are written as invariant-culture strings and flags as Y or N. Every COM object
 * it obtains is released afterwards.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using SAPbouiCOM;
using System;
using CylaLia.Core.Helpers;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Tables;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting.CostingResults.Guidelines;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Forms.UDT;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsStaticInfo
{
    [LoadForm("DORBEFEN_CstBOMStc",
              @"UI/Forms/Custom/Costing/CostedBillOfMaterialsStaticInfo/CostedBillOfMaterialsStaticInfoForm.xml",
              new string[] { "CBOMStatic" }, RequiredLicenceType.PF_SCC, RequiredLicenceType.PF)]
    internal class CostedBillOfMaterialsStaticInfoForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsStaticInfoForm(Application application)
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
                // Records the failure and shows it to the user in one call, where the selection
                // criteria form uses separate display and register calls.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // This runs whether or not the freeze succeeded, which leaves the form visible and
                // unfrozen in every case.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // The form must already define user data sources with the ten IDs fetched below. Each one
        // is looked up by ID and has its ValueEx set, so any control bound to it shows the saved
        // value.
        public static void LoadConfiguration(SAPbouiCOM.Form form, SavedCostedBomConfiguration configuration)
        {
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource whsCode = userDataSources.Item("WhsCode");
            UserDataSource rtgCode = userDataSources.Item("RtgCode");
            UserDataSource quantity = userDataSources.Item("Quantity");
            UserDataSource batchSize = userDataSources.Item("BatchSize");
            UserDataSource ccBatchSize = userDataSources.Item("CCBtchSize");
            UserDataSource yield = userDataSources.Item("Yield");

            UserDataSource wereRMCosts = userDataSources.Item("WereRMCost");
            UserDataSource wasFGUsed = userDataSources.Item("WasFGUsed");
            UserDataSource wereCPCosts = userDataSources.Item("WereCPCost");
            UserDataSource wereSCCosts = userDataSources.Item("WereSCCost");
            try
            {
                whsCode.ValueEx = configuration.WarehouseCode;
                rtgCode.ValueEx = configuration.RoutingCode;
                // Invariant culture makes the decimal separator a dot whatever the user's regional
                // settings are. For example, 2.5 is stored as "2.5", never "2,5".
                quantity.ValueEx = Convert.ToString(configuration.Quantity, CultureInfo.InvariantCulture);
                batchSize.ValueEx = Convert.ToString(configuration.BatchSize, CultureInfo.InvariantCulture);
                ccBatchSize.ValueEx = Convert.ToString(configuration.CostCategoryBatchSize, CultureInfo.InvariantCulture);
                yield.ValueEx = Convert.ToString(configuration.Yield, CultureInfo.InvariantCulture);

                // Each boolean becomes a single character, so true is stored as "Y" and false as
                // "N".
                wereRMCosts.ValueEx = configuration.WereRealRawMaterialsCostsUsed ? "Y" : "N";
                wasFGUsed.ValueEx = configuration.WasFinalGoodRelatedBatchSizeUsed ? "Y" : "N";
                wereCPCosts.ValueEx = configuration.WereOwnCoproductsCostsUsed ? "Y" : "N";
                wereSCCosts.ValueEx = configuration.WereOwnScrapCostsUsed ? "Y" : "N";
            }
            finally
            {
                // Objects are released in the reverse order they were obtained, ending with the
                // UserDataSources collection and the DataSources object. Because this is a finally
                // block, each COM wrapper is also freed if an assignment throws.
                Memory.ReleaseComObject(wereSCCosts);
                Memory.ReleaseComObject(wereCPCosts);
                Memory.ReleaseComObject(wasFGUsed);
                Memory.ReleaseComObject(wereRMCosts);
                Memory.ReleaseComObject(yield);
                Memory.ReleaseComObject(ccBatchSize);
                Memory.ReleaseComObject(batchSize);
                Memory.ReleaseComObject(quantity);
                Memory.ReleaseComObject(rtgCode);
                Memory.ReleaseComObject(whsCode);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }

                internal class Header
                {
                    public Header()
                    {
                    }
                }
            }
        }
    }
}
