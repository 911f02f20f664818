/*
 * Deletes user fields from @DORBEFEN_ITC7. GetFields reads their FieldIDs from CUFD, keyed by
 * AliasID, and Run removes each one through a single UserFieldsMD object. A nonzero DI return code
 * or an exception becomes an error in the returned Result. The field list is built before any DI
 * object is created, so an empty list exits without touching DI.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Exceptions;

using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.Actions;

namespace CylaLia.ProcessForce.Database.Actions
{
	[ExecuteInstallAction(4.0181, false)]
	class RemoveOldColumnsFromITC7Table : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
	{
		public override Result Run(ProgressBarManager progressBar = null)
		{
			// Removes @DORBEFEN_ITC7 user fields selected by GetFields. Nothing is done when none are
			// found.
			var toRemove = GetFields();

			if (toRemove.Count == 0)
			{
				return new Result();
			}

			SAPbobsCOM.Company dicompany = ConnectionHolder.GetCompany(Token);

			var userFieldMD = dicompany.GetBusinessObject(BoObjectTypes.oUserFields) as SAPbobsCOM.UserFieldsMD;
			try
			{
				int removed;
				int result = 0;

				foreach (var fd in toRemove)
				{
					// Fields no longer found by key are skipped. The first failing Remove stops the
					// loop.
					if (userFieldMD.GetByKey("@DORBEFEN_ITC7", fd.Value))
					{
						removed = userFieldMD.Remove();
						if (removed != 0)
						{
							result = removed;
							break;
						}
					}
				}
				// Only a zero code from every Remove counts as success. Any other code is reported with
				// the last DI error code and description.
				if (result != 0)
				{
					var oErrorResult = new Result();
					// The error takes the company's last error code and description, not the value
					// Remove returned.
					oErrorResult.Errors.Add(new Error(dicompany.GetLastErrorCode(), dicompany.GetLastErrorDescription()));
					return oErrorResult;
				}
				return new Result();

			}
			catch (Exception er)
			{
				Result result = new Result();
				result.Errors.Add(new Error(er.Message));
				return result;
			}
			finally
			{
				// Runs on every path once the metadata object exists, including the returns inside
				// try and catch.
				Core.DI.Tools.Memory.ReleaseComObject(userFieldMD);
			}
		}

		private Dictionary<string, int> GetFields()
		{
			// Selects ITC7 fields whose alias starts with Quantity, ATL, LL, CA or TC. The N
			// prefix marks the literals as Unicode.
			var query = new QueryManager
			{
				CommandText = @"SELECT ""FieldID"", ""AliasID"" FROM ""CUFD"" " +
								@"WHERE ""TableID"" = N'@DORBEFEN_ITC7' " +
								@"AND (""AliasID"" LIKE N'Quantity%' OR ""AliasID"" LIKE N'ATL%' " +
								@"OR ""AliasID"" LIKE N'LL%' OR ""AliasID"" LIKE N'CA%' " +
								@"OR ""AliasID"" LIKE N'TC%')"
			};

			using (var cRs = query.Execute(""))
			{
				int recordCount = cRs.RecordCount;
				if (recordCount == 0)
				{
					return new Dictionary<string, int>(1);
				}
				var results = new Dictionary<string, int>(1);

				for (int i = 0; i < recordCount; i++)
				{
					string aliasId = cRs.Fields.Item("AliasID").Value;
					int fieldId = cRs.Fields.Item("FieldID").Value;
					// Aliases ending in "Ex" are left out of the result, so they are never
					// removed, and a repeated alias keeps its first FieldID. Example: Quantity2 is
					// returned, QuantityEx is not.
					if (!aliasId.EndsWith("Ex"))
					{
						if (!results.ContainsKey(aliasId))
						{
							results.Add(aliasId, fieldId);
						}


					}

					cRs.MoveNext();
				}
				return results;
			}
		}
	}
}
