/*
 * Helpers for a health check that inspect user-defined fields and item master data through SQL.
 * GetUdoFields turns an object's U_-prefixed property names into a quoted, comma-separated list,
 * the same N'...' form that BuildSQLQuery inserts verbatim as each tuple's third item.
 * BuildSQLQuery builds one query per table against CUFD and joins them with UNION ALL. The two
 * CheckSyncMOR methods each read one OITM row by item code and compare its flags against a fixed
 * pattern, returning a ComponentState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.Tools.HealthCheck
{
	public class HealthCheckTestTools
	{
		/// <summary>
		/// Property names are matched case-insensitively and the two-character prefix is stripped.
		/// For example, properties U_Color and Code give "N'Color'". An object with no matching
		/// property gives an empty string.
		/// </summary>
		internal static string GetUdoFields(object item)
		{
			try
			{
				return string.Join(",",
								   item
								   .GetType()
								   .GetProperties()
								   .Where(x => x.Name.StartsWith("U_", StringComparison.InvariantCultureIgnoreCase))
								   .Select(x => "N'" + x.Name.Remove(0, 2) + "'"));
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		/// <summary>
		/// Item1 is the table name without the '@' prefix, Item2 its description, and Item3 the
		/// already quoted alias list. Each query returns one row: 'Yes' plus the lowest-FieldID
		/// alias not in that list, or 'No' plus an empty name.
		/// </summary>
		internal static string BuildSQLQuery(List<Tuple<string, string, string>> tablesList)
		{
			try
			{
				List<string> queriesList = new List<string>();
				foreach (Tuple<string, string, string> tuple in tablesList)
				{
					queriesList.Add(
							$@"SELECT
	N'{tuple.Item1}' AS ""Table"", N'{tuple.Item2}' AS ""TableDescription"",
	CASE
		WHEN COUNT(""FieldID"") > 0 THEN N'Yes'
		ELSE N'No'
	END AS ""IsExtraUDFAvailable"",
	CASE
		WHEN COUNT(""FieldID"") > 0 THEN(
			SELECT
				TOP 1 ""AliasID""
			FROM
				""CUFD""
			WHERE
				""TableID"" = N'@{tuple.Item1}'
				AND ""AliasID"" NOT IN({tuple.Item3})
			ORDER BY ""FieldID""
		)
		ELSE N''
	END AS ""UDFName""
FROM
	""CUFD""
WHERE
	""TableID"" = N'@{tuple.Item1}'
	AND ""AliasID"" NOT IN({tuple.Item3})"
						);
				}
				// An empty input list yields an empty string, since there is nothing to join.
				return String.Join("\n UNION ALL \n",queriesList);
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		internal static ComponentState CheckSyncMORDefaultComponent(string itemCode)
		{
			try
			{
				// Null or empty codes return NotDefined without any query.
				if (String.IsNullOrEmpty(itemCode))
				{
					return ComponentState.NotDefined;
				}

				// Single quotes are doubled so the item code stays inside the N'...' literal.
				using (CTRecordset recordset = (new QueryManager
				{
					CommandText = $"SELECT \"InvntItem\", \"SellItem\", \"PrchseItem\", \"AssetItem\", \"ManBtchNum\", \"ManSerNum\",\"EvalSystem\", \"DfltWH\" FROM \"OITM\" WHERE \"ItemCode\" = N'{itemCode.Replace("'", "''")}'"
				}).Execute())
				{

					// An unknown item code returns no rows and falls through to BadConfiguration.
					if (recordset.RecordCount > 0)
					{
						bool tmpInvItem = recordset.Fields.Item("InvntItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
						bool tmpSellItem = recordset.Fields.Item("SellItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
						bool tmpPrchsItem = recordset.Fields.Item("PrchseItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
						bool tmpAssetItem = recordset.Fields.Item("AssetItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);

						bool tmpManSerNum = recordset.Fields.Item("ManSerNum").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
						bool tmpManBtchNum = recordset.Fields.Item("ManBtchNum").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);

						// A default warehouse counts as set whenever the column's text is
						// non-empty.
						bool tmpDfltWH = !String.IsNullOrEmpty(recordset.Fields.Item("DfltWH").Value.ToString());
						bool tmpEvalSystem = recordset.Fields.Item("EvalSystem").Value.ToString().Equals("S", StringComparison.InvariantCultureIgnoreCase);


						// A correct default component is not an inventory, sales, purchase or
						// asset item, has neither batch nor serial management, has a default
						// warehouse, and uses valuation method S.
						if (   !tmpInvItem
							&& !tmpSellItem
							&& !tmpPrchsItem
							&& !tmpAssetItem
							&& !tmpManBtchNum
							&& !tmpManSerNum
							&& tmpDfltWH
							&& tmpEvalSystem)
						{
							return ComponentState.CorrectConfiguration;
						}
					}
				}

				return ComponentState.BadConfiguration;
							
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		internal static ComponentState CheckSyncMORFinalComponent(string itemCode)
		{
			try
			{
				if (String.IsNullOrEmpty(itemCode))
				{
					return ComponentState.NotDefined;
				}

				using (CTRecordset recordset = (new QueryManager
				{
					CommandText = $"SELECT \"InvntItem\", \"SellItem\", \"PrchseItem\", \"AssetItem\", \"ManBtchNum\", \"ManSerNum\",\"EvalSystem\", \"DfltWH\" FROM \"OITM\" WHERE \"ItemCode\" = N'{itemCode.Replace("'", "''")}'"
				}).Execute())
				{

					if (recordset.RecordCount > 0)
					{
						bool tmpInvItem = recordset.Fields.Item("InvntItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
						bool tmpSellItem = recordset.Fields.Item("SellItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
						bool tmpPrchsItem = recordset.Fields.Item("PrchseItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
						bool tmpAssetItem = recordset.Fields.Item("AssetItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);

						bool tmpManSerNum = recordset.Fields.Item("ManSerNum").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
						bool tmpManBtchNum = recordset.Fields.Item("ManBtchNum").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
						bool tmpDfltWH = !String.IsNullOrEmpty(recordset.Fields.Item("DfltWH").Value.ToString());

						bool tmpEvalSystem = recordset.Fields.Item("EvalSystem").Value.ToString().Equals("S", StringComparison.InvariantCultureIgnoreCase);

						// This differs from the default-component check only in requiring an
						// inventory item.
						if (    tmpInvItem
							&& !tmpSellItem
							&& !tmpPrchsItem
							&& !tmpAssetItem
							&& !tmpManBtchNum
							&& !tmpManSerNum
							&& tmpDfltWH
							&& tmpEvalSystem )
						{
							return ComponentState.CorrectConfiguration;
						}
					}
				}

				return ComponentState.BadConfiguration;

			}
			catch (Exception ex)
			{
				throw;
			}
		}


		/// <summary>
		/// NotDefined means no item code was given, and BadConfiguration covers both a missing item
		/// and a flag mismatch.
		/// </summary>
		internal enum ComponentState
		{
			NotDefined = 0,
			BadConfiguration = 1,
			CorrectConfiguration = 2
		}
	}
}
