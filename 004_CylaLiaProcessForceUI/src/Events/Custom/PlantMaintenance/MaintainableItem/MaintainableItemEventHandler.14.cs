/*
 * Opens a shared data-selector form so a user can pick either a maintenance order template or an
 * aspect of a maintainable item. Each method first records which choose-from-list and grid row
 * started the lookup in DataSelectorType and DataSelectorRowNo. It then runs a count query on the
 * typed value. If exactly one row matches, the grid is pre-filtered to rows that start with that
 * value and the value is shown as the search phrase. Otherwise the full list opens unfiltered.
 * Every path, including a thrown exception, ends by calling SetBubbleEvent(false).
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;



namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    partial class MaintainableItemEventHandler : ApplicationItemEvent
    {
        private void OpenMOTemplatesDataSelector(string formUID, string cflUid, int rowNo, string initialValue)
        {
            try
            {
                // The choose-from-list id and row number are saved before the form opens, so the
                // chosen value can be tied back to the cell that asked for it.
                DataSelectorType = cflUid;
                DataSelectorRowNo = rowNo;

                string findByColumnName = "Code";
                var emptyFindingValue = false;
                // An empty or null initial value skips the count query, so the flag stays false
                // and the whole table is listed.
                if (!string.IsNullOrEmpty(initialValue))
                {
                    try
                    {
                        using (var recordset =
                            QueryManager.CreateRecordset(""))
                        {
                            // Single quotes are doubled so the typed text stays inside the N'...'
                            // literal. For example, O'Hara becomes O''Hara.
                            recordset.DoQuery(string.Format(@"SELECT COUNT(1) FROM ""@DORBEFEN_OMOT"" WHERE ""{0}"" = N'{1}'", findByColumnName, initialValue.Replace("'", "''")));
                            if (recordset.RecordCount > 0)
                            {
                                // The flag is true only when the count is exactly 1. For example,
                                // typing MT01 when one template has that code gives 1. When no
                                // template has that code, or more than one does, the flag stays
                                // false.
                                emptyFindingValue = recordset.Fields.Item(0).Value == 1;

                            }
                        }

                    }
                    catch (Exception ex)
                    {
                    }
                }

                const string query = @"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT""";

                // The filter is added only on a unique exact match. It uses LIKE with a trailing
                // %, so a match on MT01 also keeps codes such as MT010.
                var whereStatement = (!emptyFindingValue || string.IsNullOrEmpty(initialValue))
                    ? ""
                    : string.Format(@" WHERE ""{0}"" LIKE N'{1}%'", findByColumnName, initialValue.Replace("'", "''"));

                DataSelectorForm.FormUid = formUID;
                DataSelectorForm.FindByColumnName = findByColumnName;
                // The search box is filled only when the filter was applied. In every other case
                // it starts empty.
                DataSelectorForm.InitSearchPhrase = emptyFindingValue ? initialValue : "";
                DataSelectorForm.DataTable = string.Format("{0}{1}", query, whereStatement);
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                // The three captions follow the order of the three selected columns: Code,
                // U_ProblemCode and U_MICode.
                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn") };

                FormDispatcher.Dispatch("DataSelector").LoadForm(null);
            }
            finally
            {
                // This runs in finally, so the event stops bubbling even if building or opening
                // the selector throws.
                SetBubbleEvent(false);
            }
        }

        private void OpenAspectsDataSelector(string formUID, string cflUid, int rowNo, string miCode, string initialValue)
        {
            try
            {
                DataSelectorType = cflUid;
                DataSelectorRowNo = rowNo;

                string findByColumnName = "U_Aspect";
                // The item code has its quotes doubled once and is reused in both queries. A null
                // miCode stays null and is formatted in as empty text.
                var miCodeLiteral = miCode == null ? null : miCode.Replace("'", "''");
                var emptyFindingValue = false;
                if (!string.IsNullOrEmpty(initialValue))
                {
                    try
                    {
                        using (var recordset =
                            QueryManager.CreateRecordset(
                                ""))
                        {
                            // The count is taken over the aspects of the given item only, matching
                            // the initial value in the way
                            // MaintainableItemQueries.GetCountOfCurrentMIAspects defines.
                            recordset.DoQuery(string.Format(MaintainableItemQueries.GetCountOfCurrentMIAspects, miCodeLiteral,
                                initialValue.Replace("'", "''")));
                            if (recordset.RecordCount > 0)
                            {
                                emptyFindingValue = recordset.Fields.Item(0).Value == 1;

                            }
                        }

                    }
                    catch (Exception ex)
                    {
                    }
                }

                string query = string.Format(MaintainableItemQueries.GetCurrentMIAspects, miCodeLiteral);

                // The prefix filter on U_Aspect starts with AND rather than WHERE, because it is
                // appended to the query text built from GetCurrentMIAspects.
                var whereStatement = (!emptyFindingValue || string.IsNullOrEmpty(initialValue))
                    ? ""
                    : string.Format(@" AND ""{0}"" LIKE N'{1}%'", findByColumnName, initialValue.Replace("'", "''"));

                DataSelectorForm.FormUid = formUID;
                DataSelectorForm.FindByColumnName = findByColumnName;
                DataSelectorForm.InitSearchPhrase = emptyFindingValue ? initialValue : "";
                DataSelectorForm.DataTable = string.Format("{0}{1}", query, whereStatement);
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                // Seventeen captions are given, in the order the grid shows them: aspect details
                // first, then the minimum limits, then the maximum limits.
                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn"), Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MethodCodeColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_NominalValueColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_UoMColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinCriticalColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinToleranceColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinStdWOColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinPrevWOColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeWOColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxCriticalColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxToleranceColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxStdWOColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxPrevWOColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeWOColumn")};

                // The selector is opened only after every DataSelectorForm property has been set,
                // since those properties describe what it will load.
                FormDispatcher.Dispatch("DataSelector").LoadForm(null);
            }
            finally
            {
                SetBubbleEvent(false);
            }
        }
    }
}
