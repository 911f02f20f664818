/*
 * Handles item-pressed events on the template checkpoint form after the press has been processed,
 * sending four buttons to operations on the findings lines of the form's document object. Import
 * rebuilds the findings lines from a database query and keeps the selection mark on each imported
 * finding that equals one already selected. The select buttons change only lines that have a
 * finding code. The query is filtered by the document's class and category, and each returned row
 * is copied into a Finding before the recordset is disposed.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TempCheck")]
    partial class TemplateCheckpointEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "DORBEFEN_TempCheck")
            {
                // The document object is looked up by form UID for every event of this form type,
                // before the event type is checked.
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint.TemplateCheckpoint udo = (CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint.TemplateCheckpoint)Recordset[itemEvent.FormUID];
                switch (itemEvent.EventType)
                {

                    case CylaLia.Core.UI.Events.Enum.EventTypeEnum.et_ITEM_PRESSED:
                        // Buttons act only on the after-action pass, so the form's own handling of
                        // the press has already run.
                        if (!itemEvent.BeforeAction)
                        {
                            switch (itemEvent.ItemUID)
                            {
                                case "btnImp":
                                    ImportFindings(udo);
                                    break;
                                case "Item_29":
                                    this.SelectDeselectFindings(udo);
                                    break;
                                case "Item_31":
                                    this.SetSelectionState(udo, API.Enumerators.YesNoType.Yes);
                                    break;
                                case "Item_33":
                                    this.SetSelectionState(udo, API.Enumerators.YesNoType.No);
                                    break;
                            }
                        }
                        break;
                }


            }
            // Returns true for every event, whatever the form type or outcome.
            return true;
        }

        private void SelectDeselectFindings(API.Documents.PlantMaintenance.TemplateCheckpoint.ITemplateCheckpoint udo)
        {
            // Toggles everything at once. With three coded lines of which one is No, the result is
            // Yes and all three become selected. With all three Yes, all become No. Lines without
            // a code are ignored here and in SetSelectionState.
            var desiredState = udo.Findings.Any(f => !string.IsNullOrEmpty(f.U_FindCode) && f.U_Select == API.Enumerators.YesNoType.No);
            SetSelectionState(udo, desiredState ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No);
        }

        private void SetSelectionState(API.Documents.PlantMaintenance.TemplateCheckpoint.ITemplateCheckpoint udo, API.Enumerators.YesNoType state)
        {
            foreach (var find in udo.Findings)
            {
                // Lines with an empty finding code are never changed.
                if (!string.IsNullOrEmpty(find.U_FindCode))
                {
                    find.U_Select = state;
                }
            }
        }

        private bool ImportFindings(API.Documents.PlantMaintenance.TemplateCheckpoint.ITemplateCheckpoint udo)
        {
            // Takes a snapshot of the coded lines before they are deleted, so their selection
            // marks can still be read afterwards.
            var currFindings = udo.Findings
                .Where(f => !string.IsNullOrEmpty(f.U_FindCode))
                .Select(f => new Finding(f.U_FindCode, f.U_Description, f.U_MIClass, f.U_MICategory, f.U_General == API.Enumerators.YesNoType.Yes, f.U_Select == API.Enumerators.YesNoType.Yes)).ToList();

            var findingsToImport = GetFindigsFromDatabase(udo);

            foreach (var impFind in findingsToImport)
            {
                // An imported finding becomes selected only if an equal current finding was
                // selected. Findings that are new or were unselected stay unselected.
                if (currFindings.Any(currFind => currFind.Equals(impFind) && currFind.Selected))
                {
                    impFind.Selected = true;
                }
            }


            // Deletes from the last position down to the first, so removing one line never shifts
            // the position of a line still to be deleted.
            for (int iter = udo.Findings.Count; iter > 0; iter--)
            {
                udo.Findings.DelRowAtPos(iter - 1);
            }

            foreach (var find in findingsToImport)
            {
                // Each finding is written to the line at Count - 1, and Add is called after each
                // one.
                udo.Findings.SetCurrentLine(udo.Findings.Count - 1);
                udo.Findings.U_FindCode = find.Code;
                udo.Findings.U_Description = find.Description;
                udo.Findings.U_MIClass = find.ClassCode;
                udo.Findings.U_MICategory = find.CategoryCode;
                udo.Findings.U_General = find.General ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;
                udo.Findings.U_Select = find.Selected ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;

                udo.Findings.Add();


            }

            return true;
        }

        public static List<Finding> GetFindigsFromDatabase(API.Documents.PlantMaintenance.TemplateCheckpoint.ITemplateCheckpoint udo)
        {
            List<Finding> result = new List<Finding>();

            // Builds the filter in stages. Class "A" with category "B" gives WHERE
            // "U_ClassCode"=N'A' AND "U_CategoryCode"=N'B' OR "U_General"=N'Y'. A category with no
            // class adds no filter, and the general clause is added only when the category clause
            // exists. Single quotes are doubled.
            string classCode = string.IsNullOrWhiteSpace(udo.U_MIClass) ? "" : string.Format(" WHERE \"U_ClassCode\"=N'{0}'", udo.U_MIClass.Replace("'", "''"));
            string categoryCode = string.IsNullOrWhiteSpace(classCode) || string.IsNullOrWhiteSpace(udo.U_MICategory) ? "" : string.Format(" AND \"U_CategoryCode\"=N'{0}'", udo.U_MICategory.Replace("'", "''"));
            string generalCode = string.IsNullOrWhiteSpace(categoryCode) ? "" : string.Format(" OR \"U_General\"=N'Y'", udo.U_MIClass);
            QueryManager qm = new QueryManager();
            qm.CommandText = string.Format("{0}{1}{2}{3}", Queries.GetFindings, classCode, categoryCode, generalCode);
            CTRecordset recordSet = qm.Execute();
            try
            {
                var recordCount = recordSet.RecordCount;
                // An empty result returns at once, and the finally block still disposes the
                // recordset.
                if (recordCount == 0) return result;
                for (int iter = 0; iter < recordCount; iter++)
                {
                    var code = recordSet.Fields.Item("Code").Value;
                    // A row with a blank code is skipped, but the cursor is still advanced.
                    if (string.IsNullOrWhiteSpace(code)) { recordSet.MoveNext(); continue; }

                    try
                    {
                        var desc = recordSet.Fields.Item("U_Description").Value;
                        var classStr = recordSet.Fields.Item("U_ClassCode").Value;
                        var catStr = recordSet.Fields.Item("U_CategoryCode").Value;
                        // General is true only when the field is exactly "Y".
                        var general = (recordSet.Fields.Item("U_General").Value == "Y");
                        result.Add(new Finding(code, desc, classStr, catStr, general));
                    }
                    catch { }
                    finally
                    {
                        // Moving in finally advances the cursor whether the row was added or
                        // reading it failed, so the loop reads each row once.
                        recordSet.MoveNext();
                    }
                }
            }
            finally
            {
                if (recordSet != null)
                    recordSet.Dispose();
            }
            return result;
        }
    }
}
