/*
 * Opens a data selector that lists rows of the @DORBEFEN_OMOT table (Code, U_ProblemCode,
 * U_MICode) for a choose-from-list. It first stores the list id and row in DataSelectorType and
 * DataSelectorRowNo. It then sets up DataSelectorForm and dispatches the "DataSelector" form to
 * load it.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
	[EnableEvent("DORBEFEN_MainOrdTmp")]
	class MaintenanceOrderTemplateEventHandler : ApplicationItemEvent
	{
		private void OpenMOTemplatesDataSelector(string formUID, string cflUid, int rowNo, string initialValue)
		{
			try
			{
				// These are assigned before any query runs, so they are already set if a later
				// step throws.
				DataSelectorType = cflUid;
				DataSelectorRowNo = rowNo;

				var columnName = "Code";
				var isValid = false;
				// Single quotes are doubled so the value stays inside the SQL string literals
				// below; O'Brien becomes O''Brien.
				var escapedValue = initialValue?.Replace("'", "''");
				// With null or empty input no count query runs, isValid stays false, and the
				// selector opens unfiltered with an empty search phrase.
				if (!string.IsNullOrEmpty(initialValue))
				{
					try
					{
						using (CTRecordset qry = QueryManager.CreateRecordset())
						{
							qry.DoQuery($@"SELECT COUNT(1) FROM ""@DORBEFEN_OMOT"" WHERE ""{columnName}"" = N'{escapedValue}'");
							if (qry.RecordCount > 0)
								isValid = (int)qry.Fields.Item(0).Value != 1;
						}
					}
					catch (Exception e)
					{
					}
				}

				var ds = $@"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT""";
				// This is a prefix match: input "MT" gives LIKE N'MT%'.
				var whereClause = isValid && !string.IsNullOrEmpty(initialValue) ? $@" WHERE ""{columnName}"" LIKE N'{escapedValue}%'" : "";

				DataSelectorForm.FormUid = formUID;
				DataSelectorForm.FindByColumnName = columnName;
				DataSelectorForm.InitSearchPhrase = isValid ? initialValue : "";
				DataSelectorForm.DataTable = ds + whereClause;
				DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
				DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
															   Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
															   Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn")};

				FormDispatcher.Dispatch("DataSelector").LoadForm();
			}
			finally
			{
				// Runs on every exit path, including when an exception escapes the try.
				SetBubbleEvent(false);
			}
		}
	}
}
