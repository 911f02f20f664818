/*
 * Checks that, when the config flag U_ProdOrdSync is "Y", the item named in U_MrpCoProdItemCode is
 * set up as a plain item with no inventory, sales, purchase, asset, batch or serial flags. Run
 * reads that flag and code from the config table, then loads the item from OITM and fails only
 * when its settings differ; every other path passes.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Settings;
namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests {
	public class MORSyncDefaultComponentTest : CustomHealthCheckTest {
		public override TestData Run() {
			this.TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_MORSyncDefaultComponentTest"), TestType.Error, "https://connect.example/pages/viewpage.action?spaceKey=PF100EN&title=MRP+tab");
			QueryManager query = new QueryManager();
			query.CommandText = "SELECT \"U_ProdOrdSync\", \"U_MrpCoProdItemCode\" FROM \"@DORBEFEN_CONFIG\"";
			string itmCode = String.Empty;
			// Fields are read from the current, first row of the config result.
			using (var recordset = query.Execute()) {
				if (recordset.Fields.Item("U_ProdOrdSync").Value.ToString() == "Y") {
					if (!string.IsNullOrEmpty(recordset.Fields.Item("U_MrpCoProdItemCode").Value.ToString())) {
						itmCode = recordset.Fields.Item("U_MrpCoProdItemCode").Value.ToString();
					}
				} else {
					// Sync is off, so nothing is checked; sync on with a blank item code also
					// passes, via the final else.
					this.TestData.Passed = true;
				}
			}
			if (!string.IsNullOrEmpty(itmCode)) {
				// Single quotes are doubled so the code stays inside the SQL literal, e.g. A'1
				// becomes A''1.
				query.CommandText = string.Format("SELECT \"InvntItem\", \"SellItem\", \"PrchseItem\", \"AssetItem\", \"ManBtchNum\", \"ManSerNum\",\"EvalSystem\", \"DfltWH\" FROM \"OITM\" WHERE \"ItemCode\" = '{0}'", itmCode.Replace("'", "''"));

				using (var rs = query.Execute()) {
					if (rs.RecordCount > 0) {
						{
							bool invntItem = string.Equals(rs.Fields.Item("InvntItem").Value.ToString(), "Y", StringComparison.InvariantCultureIgnoreCase);
							bool sellItem = string.Equals(rs.Fields.Item("SellItem").Value.ToString(), "Y", StringComparison.InvariantCultureIgnoreCase);
							bool purchItem = string.Equals(rs.Fields.Item("PrchseItem").Value.ToString(), "Y", StringComparison.InvariantCultureIgnoreCase);
							bool assetItem = string.Equals(rs.Fields.Item("AssetItem").Value.ToString(), "Y", StringComparison.InvariantCultureIgnoreCase);
							bool batchItem = string.Equals(rs.Fields.Item("ManBtchNum").Value.ToString(), "Y", StringComparison.InvariantCultureIgnoreCase);
							bool snItem = string.Equals(rs.Fields.Item("ManSerNum").Value.ToString(), "Y", StringComparison.InvariantCultureIgnoreCase);

							bool valuation = string.Equals(rs.Fields.Item("EvalSystem").Value.ToString(), "S", StringComparison.InvariantCultureIgnoreCase);
							// Despite its name, this is true when DfltWH is empty, which the pass
							// check requires.
							bool hasWhs = string.IsNullOrEmpty(rs.Fields.Item("DfltWH").Value.ToString());


							// Passing needs all six Y/N flags off, no default warehouse and
							// EvalSystem "S".
							if (!invntItem & !sellItem & !purchItem & !assetItem & !batchItem & !snItem &  hasWhs && valuation) {
								this.TestData.Passed = true;
								return this.TestData;
							}
							// Any mismatch adds this single translated message, not one per field.
							this.TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_MORSyncComponentSettingsFailed"));
							this.TestData.Passed = false;
							return this.TestData;

						}

					} else {
						// An item code with no OITM row counts as passing.
						this.TestData.Passed = true;
						return this.TestData;
					}

				}
			} else {
				this.TestData.Passed = true;
				return this.TestData;
			}
		}
	}
}
