/*
 * Initializes the costed BOM static-info form and fills it from a saved costing configuration.
 * InitializeForm only freezes the form and then, in its finally block, shows and unfreezes it,
 * reporting any error on the way. LoadConfiguration is static and takes an already open form: it
 * writes each configuration value into the matching user data source. Numbers are formatted with
 * the invariant culture and flags as "Y" or "N". Every COM object it acquires is released in
 * reverse order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.DataBinding;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsStaticInfo
{
    

    /// <summary>
    /// Binds this initializer to form type "DORBEFEN_CstBOMStc"; it needs only the manufacturing
    /// licence.
    /// </summary>
    [LoadForm("DORBEFEN_CstBOMStc", "UI/Forms/Custom/Costing/CostedBillOfMaterialsStaticInfo/CostedBillOfMaterialsStaticInfoForm.xml", 
		new string[] { "CBOMStatic" }, RequiredLicenceType.ManufacturingLicense)]
    internal class CostedBillOfMaterialsStaticInfoForm : AbstractFormInitializer
    {
        

        public CostedBillOfMaterialsStaticInfoForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Nothing is changed between freeze and unfreeze, so this method only makes the
                // form visible.
                form.Freeze(true);
            }
            catch (System.Exception Exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Exc.Message, true, Exc);
            }
            finally
            {
                // Showing and unfreezing in finally means the form appears even when the freeze
                // call failed.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

		// Requires a form whose user data sources include every ID read below, and a non-null
		// configuration.
		public static void LoadConfiguration(Form form, SavedCostedBomConfiguration configuration)
		{
			// Each data source accessor returns a COM wrapper, so all twelve objects are kept in
			// locals and released in the finally block.
			var dataSources = form.DataSources;
			var userDataSources = dataSources.UserDataSources;
			var warehouse = userDataSources.Item("WhsCode");
			var routing = userDataSources.Item("RtgCode");
			var quantity = userDataSources.Item("Quantity");
			var batchSize = userDataSources.Item("BatchSize");
			var ccBatchSize = userDataSources.Item("CCBtchSize");
			var yield = userDataSources.Item("Yield");
			var wereRmCost = userDataSources.Item("WereRMCost");
			var wasFgUsed = userDataSources.Item("WasFGUsed");
			var wereCpCost = userDataSources.Item("WereCPCost");
			var wereScCost = userDataSources.Item("WereSCCost");
			try
			{
				warehouse.ValueEx = configuration.WarehouseCode;
				routing.ValueEx = configuration.RoutingCode;
				// Invariant culture keeps the text culture-independent; for example, a quantity of
				// 2.5 becomes "2.5" rather than "2,5" under a comma-decimal culture.
				quantity.ValueEx = System.Convert.ToString(configuration.Quantity, System.Globalization.CultureInfo.InvariantCulture);
				batchSize.ValueEx = System.Convert.ToString(configuration.BatchSize, System.Globalization.CultureInfo.InvariantCulture);
				ccBatchSize.ValueEx = System.Convert.ToString(configuration.CostCategoryBatchSize, System.Globalization.CultureInfo.InvariantCulture);
				yield.ValueEx = System.Convert.ToString(configuration.Yield, System.Globalization.CultureInfo.InvariantCulture);
				// Boolean options are stored as "Y"/"N", so true becomes "Y" and false becomes
				// "N".
				wereRmCost.ValueEx = configuration.WereRealRawMaterialsCostsUsed ? "Y" : "N";
				wasFgUsed.ValueEx = configuration.WasFinalGoodRelatedBatchSizeUsed ? "Y" : "N";
				wereCpCost.ValueEx = configuration.WereOwnCoproductsCostsUsed ? "Y" : "N";
				wereScCost.ValueEx = configuration.WereOwnScrapCostsUsed ? "Y" : "N";
			}
			finally
			{
				// Released in reverse acquisition order, ending with the collections the items
				// came from.
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wereScCost);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wereCpCost);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wasFgUsed);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wereRmCost);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(yield);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ccBatchSize);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSize);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(quantity);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(routing);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(warehouse);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
			}
		}

		// These nested classes are empty containers mirroring the form's controls and user data
		// sources.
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
