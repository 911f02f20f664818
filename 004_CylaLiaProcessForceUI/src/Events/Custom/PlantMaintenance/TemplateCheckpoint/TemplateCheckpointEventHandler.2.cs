/*
 * Keeps a template checkpoint's findings rows in step with the finding master data and handles
 * related form actions. ImportFindings reads the coded rows, asks GetFindigsFromDatabase for the
 * findings that match the checkpoint's class and category, copies the user's selection and
 * maintenance order fields onto matching database findings, then rebuilds the findings collection
 * from that list. SelectDeselectFindings toggles the Select flag on every coded row. ChangeFolder
 * points the form settings at the matrix of the tab being opened. GetUoMFromDatasource reads the
 * UoMDs user data source.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.API.Generic;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    partial class TemplateCheckpointEventHandler : ApplicationItemEvent
    {
        private void SelectDeselectFindings(ITemplateCheckpoint udo)
        {
            // Works as a toggle. With three coded rows of which two are selected, one row is still
            // NO, so all become YES. With all three selected, all become NO.
            var selectAll = udo.Findings.Any(f => !string.IsNullOrEmpty(f.U_FindCode) && f.U_Select == YesNoType.NO);
            SetSelectionState(udo, selectAll ? YesNoType.YES : YesNoType.NO);
        }

        private void SetSelectionState(ITemplateCheckpoint udo, YesNoType state)
        {
            foreach (IFindings finding in udo.Findings)
            {
                // Rows with an empty finding code are left unchanged by both select and deselect.
                if (!string.IsNullOrEmpty(finding.U_FindCode))
                {
                    finding.U_Select = state;
                }
            }
        }

        /// <summary>
        /// Import Finding rows that are in database that are in database but none of the exists on list
        /// </summary>
        private bool ImportFindings(ITemplateCheckpoint udo)
        {

            // This query is deferred, so it reads udo.Findings each time the loop below runs it.
            // The loop must therefore finish before the rows are deleted, or the user's values
            // would be lost.
            var currentFindings = udo.Findings.Where(f => !string.IsNullOrEmpty(f.U_FindCode))
                .Select(f =>
                new Finding(
                    f.U_FindCode,
                    f.U_Description,
                    f.U_MIClass,
                    f.U_MICategory,
                    f.U_General == YesNoType.YES,
                    f.U_TemplateMO,
                    f.U_MOStatus,
                    f.U_MOPriority,
                    f.U_Memo,
                    f.U_Select == YesNoType.YES)
                );

            // Database findings start unselected, with status O and empty MO fields, unless a
            // current row matches them below.
            var findingsList = GetFindigsFromDatabase(udo);
            foreach (var impFind in findingsList)
            {
                //check current state
                var currState = currentFindings.Where(currFind => currFind.Equals(impFind)).FirstOrDefault();
                //if finding exist set state
                if (currState != null)
                {
                    // Only the user-editable fields are carried over. Description, class, category
                    // and General keep the database values.
                    impFind.Selected = currState.Selected;
                    impFind.TemplateMO = currState.TemplateMO;
                    impFind.MOStatus = currState.MOStatus;
                    impFind.MOPriority = currState.MOPriority;
                    impFind.MemoFolluwUp = currState.MemoFolluwUp;
                }
            }

            //copy data to matrix
            //clear matrix
            for (int i = udo.Findings.Count; i > 0; i--)
            {
                // Rows are deleted from the end so that each remaining position stays valid as the
                // count shrinks.
                udo.Findings.DelRowAtPos(i - 1);
            }
            //add findings from database

            foreach (var find in findingsList)
            {
                var finding = udo.Findings as Findings;
                // Each finding is written into the line at Count - 1. Add() then extends the
                // collection so the next finding gets a fresh line.
                finding.SetCurrentLine(udo.Findings.Count - 1);

                finding.U_FindCode = find.Code;
                finding.U_Description = find.Description;
                finding.U_MIClass = find.ClassCode;
                finding.U_MICategory = find.CategoryCode;
                finding.U_TemplateMO = find.TemplateMO;
                finding.U_MOStatus = find.MOStatus;
                finding.U_MOPriority = find.MOPriority;
                finding.U_Memo = find.MemoFolluwUp;
                finding.U_General = find.General ? YesNoType.YES : YesNoType.NO;
                finding.U_Select = find.Selected ? YesNoType.YES : YesNoType.NO;

                udo.Findings.Add();
            }
            // The result is true on every path that returns normally.
            return true;
        }

        private void ChangeFolder(Form form, string itemId)
        {
            try
            {
                if (itemId == "FindTab")
                {
                    form.Freeze(true);
                    // Form settings follow the matrix of the tab that is open: DORBEFEN_TCH1 for
                    // findings and DORBEFEN_TCH2 for values.
                    form.Settings.Enabled = true;
                    // Freeze suspends redrawing while the settings change. The finally block
                    // always unfreezes, including for tab ids that match no branch.
                    form.Settings.MatrixUID = "DORBEFEN_TCH1";
                }
                else if (itemId == "ValTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "DORBEFEN_TCH2";
                }
                else if (itemId == "RmkTab")
                {
                    form.Freeze(true);
                    // The remarks tab has no matrix, so form settings are switched off there.
                    form.Settings.Enabled = false;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public static List<Finding> GetFindigsFromDatabase(ITemplateCheckpoint udo)
        {
            List<Finding> result = new List<Finding>();

            // Single quotes are doubled before the values go into the SQL literals.
            var matchingClass = string.IsNullOrWhiteSpace(udo.U_MIClass) ? "" : $" WHERE \"U_ClassCode\"=N'{udo.U_MIClass.Replace("'", "''")}'";
            // A category filter is added only when a class filter exists. General findings are
            // added only when both exist.
            var matchingCategory = string.IsNullOrWhiteSpace(matchingClass) || string.IsNullOrWhiteSpace(udo.U_MICategory) ? "" : $" AND \"U_CategoryCode\"=N'{udo.U_MICategory.Replace("'", "''")}'";
            // For class PUMP and category SEAL this gives WHERE class = PUMP AND category = SEAL
            // OR General = Y. Because AND binds first, the result holds the class/category matches
            // plus every general finding. With a class alone, general findings are not included.
            // With no class, no filter is added at all.
            var generalFindings = string.IsNullOrWhiteSpace(matchingCategory) ? "" : $" OR \"U_General\"=N'Y'";

            QueryManager qm = new QueryManager();
            qm.CommandText = Queries.GetFindings + matchingClass + matchingCategory + generalFindings;

            using (var rs = qm.Execute())
            {
                var recordCount = rs.RecordCount;
                if (recordCount == 0)
                {
                    return result;
                }
                for (int i = 0; i < recordCount; i++)
                {
                    var code = rs.Fields.Item("Code").Value;
                    // Rows with a blank Code are skipped, but the cursor still advances below.
                    if (!string.IsNullOrWhiteSpace(code))
                    {
                        // If a field cannot be read, only that row is dropped. Loading continues
                        // with the next row.
                        try
                        {
                            var description = rs.Fields.Item("U_Description").Value;
                            var classCode = rs.Fields.Item("U_ClassCode").Value;
                            var category = rs.Fields.Item("U_CategoryCode").Value;
                            var general = rs.Fields.Item("U_General").Value == "Y";

                            result.Add(
                                new Finding(
                                code,
                                description,
                                classCode,
                                category,
                                general
                                )
                                );
                        }
                        catch { }
                    }
                    // MoveNext sits outside the code check so the loop moves forward on every
                    // record.
                    rs.MoveNext();
                }
            }
            return result;
        }

        private string GetUoMFromDatasource(Form form)
        {
            var result = "";
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            var uomDs = uds.Item("UoMDs");
            // If reading the value throws, the method returns an empty string.
            try
            {
                result = uomDs.ValueEx;
            }
            catch
            {

            }
            finally
            {
                // The COM wrappers are released from the innermost object outward, whether or not
                // the read succeeded.
                Memory.ReleaseComObject(uomDs);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
            }
            return result;
        }

        public partial class Finding
        {
            /// <summary>
            /// Only the first five arguments are required. GetFindigsFromDatabase supplies just
            /// those, so its findings get the defaults: no template MO, status O, empty priority
            /// and memo, and not selected.
            /// </summary>
            public Finding(string code, string description, string classCode, string categoryCode, bool general, string templateMO = "", MaintenanceOrderStatus moStatus = MaintenanceOrderStatus.O, string moPriority = "", string memoFolluwUp = "", bool selected = false)
            {
                Code = code;
                Description = description;
                ClassCode = classCode;
                CategoryCode = categoryCode;
                TemplateMO = templateMO;
                MOStatus = moStatus;
                MOPriority = moPriority;
                MemoFolluwUp = memoFolluwUp;
                General = general;
                Selected = selected;
            }
        }
    }
}
