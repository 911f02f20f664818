/*
 * Moves single-entry rollup data between a form's user data sources and plain values. GetSettngs
 * reads the user's inputs into a SingleRollUpEntryConfiguration, and SetHeaderResult writes the
 * rolled-up totals and batch size back into the form. Both methods get the form's DataSources and
 * UserDataSources and release them in a finally block, even when a read, write or parse throws.
 */
using CylaLia.ProcessForce.API.Costing.New;
using CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data;
using SAPbouiCOM;
using System;
using System.Globalization;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.NewCosting
{
    internal class SingleRollupEntryRetriver
    {
        /// <summary>
        /// Writes each total category and the batch size as long-format strings into fixed user
        /// data source names, which must already exist on the form.
        /// </summary>
        public void SetHeaderResult(Form form, IRolledPrice price, double calculatedBatchSize)
        {
                // The data source objects are taken before the try, so if these calls fail there
                // is nothing for the finally block to release.
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
            try
            {
                userDataSources.Item("TcMaterial").ValueEx = DataManager.ToLongString((double)price.TCMaterial);
                userDataSources.Item("TcResource").ValueEx = DataManager.ToLongString((double)price.TCResources);
                userDataSources.Item("TcFixed").ValueEx = DataManager.ToLongString((double)price.TCFixOH);
                userDataSources.Item("TcVariable").ValueEx = DataManager.ToLongString((double)price.TCVarOH);
                userDataSources.Item("TcTotal").ValueEx = DataManager.ToLongString((double)price.TCTotal);
                userDataSources.Item("OrgBtcSize").ValueEx = DataManager.ToLongString(calculatedBatchSize);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource, userDataSources);
            }

        }

        /// <summary>
        /// Reads plain strings and flags out of the data sources before they are released, so the
        /// returned configuration keeps no reference to them.
        /// </summary>
        public SingleRollUpEntryConfiguration GetSettngs(Form form)
        {
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
            try
            {
                string itemCode = userDataSources.Item("ItemCode").Value;
                string revisionCode = userDataSources.Item("RevCode").Value;
                // Parsed with the invariant culture because ValueEx is read as "2.5", not in the
                // user's locale; unparsable text throws, and the finally block still runs.
                double batchSize = Convert.ToDouble(userDataSources.Item("BatchSize").ValueEx, CultureInfo.InvariantCulture);
                string routing = userDataSources.Item("RtgCode").Value;
                string warehouse = userDataSources.Item("WhsCode").ValueEx;
                string costCategory = userDataSources.Item("CstCatCode").ValueEx;
                // Only an exact "Y" sets a flag; "y", "N" or an empty value all give false.
                bool ownCostCoishment = userDataSources.Item("UseOCPC").ValueEx.Equals("Y");
                bool ownCostScrap = userDataSources.Item("UseOSCC").ValueEx.Equals("Y");
                bool useFGBatchSize = userDataSources.Item("UseFGBS").ValueEx.Equals("Y");
                bool useBillOfMaterials = userDataSources.Item("UseReal").ValueEx.Equals("Y");
                var result = new SingleRollUpEntryConfiguration()
                {
                    BatchSize = batchSize,
                    CostCategory = costCategory,
                    ItemCode = itemCode,
                    Revision = revisionCode,
                    Routing = routing,
                    WhsCode = warehouse,
                    UseCoproductOwnCost = ownCostCoishment,
                    UseScrapOwnCost = ownCostScrap,
                    UseFGBatchSize = useFGBatchSize,
                    UseRealRawMaterialCosts = useBillOfMaterials,
                };
                return result;
            }
            finally
            {
                // Runs after the return value is built and before the caller gets it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource, userDataSources);
            }

        }
    }
}
