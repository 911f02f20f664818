/*
 * Rebuilds the costed bill of materials data manager from the form's selected codes and option
 * settings, and lets the batch size of the loaded data be changed.
 */
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Helpers;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    internal partial class CostedBillOfMaterialsGuiManager
    {
        /// <summary>
        /// Writes straight into the current data manager's data, so a data manager must already
        /// exist.
        /// </summary>
        public void ChangeBatchSize(double batchSize)
        {
            DataManager.Data.BatchSize = batchSize;
        }

        public void ReloadDataManager(Form form, string routingCode)
        {
            // The form is stored before the options are read, so the option readers get this new
            // form.
            this.Form = form;
            this.DataManager = new CostedBillOfMaterialsDataManager(this.Token, this.GetSelectedBillOfMaterialsCode(), GetSelectedCostCategoryCode());
            this.DataManager.UseRealRawMaterialsCosts = this.UseRealRawMaterialsCosts(Form);
            this.DataManager.UseFinalGoodBatchSize = this.UseFinalGoodBatchSize(Form);
            this.DataManager.UseOwnCoproductsCosts = this.UseOwnCoproductsCosts(Form);
            this.DataManager.UseOwnScrapCosts = this.UseOwnScrapCosts(Form);
            // A null or empty routing code initializes without routing and passes an empty code.
            if (string.IsNullOrEmpty(routingCode))
            {
                this.DataManager.Initialize(false, "");
            }
            else
            {
                this.DataManager.Initialize(true, routingCode);
            }
        }
    }
}
