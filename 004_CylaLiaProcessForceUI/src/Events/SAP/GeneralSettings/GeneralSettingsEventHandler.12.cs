/*
 * Adjusts a settings form in the SAP Business One UI, reading branch data from the company tables
 * through QueryManager and showing, hiding or enabling items on the form passed in. Each helper
 * looks up its items by ID on every call and releases each COM wrapper in a finally block, so the
 * releases happen even if a property set throws. SetBranchComponentsRelatedControls depends on
 * AreBranchesEnabled, which decides whether the MRP default fields or the component button appear.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    [EnableEvent("138")]
    internal class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        #region PRIVATE
    
        /// <summary>
        /// Walks every OBPL row and returns false at the first branch that has an ID but lacks
        /// either default component. Rows with an empty BPLId are skipped, and an empty table gives
        /// true. For example, a row with BPLId 1, U_DefaultComp set and U_DefaultFinalComp empty
        /// returns false.
        /// </summary>
        bool AreComponentsForAllBranchesDefined() {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OBPL";
                qm.SetSimpleResultFields("BPLId", "U_DefaultComp", "U_DefaultFinalComp");

                using (CTRecordset res = qm.ExecuteSimpleParameters(string.Empty)) {
                    int resultCount = res.RecordCount;
                    if (resultCount != 0) {
                        for (int i = 0; i < resultCount; i++) {
                            var branchIdStr = res.Fields.Item("BPLId").Value.ToString();
                            var defaultComp = res.Fields.Item("U_DefaultComp").Value.ToString();
                            var defaultFinalComp = res.Fields.Item("U_DefaultFinalComp").Value.ToString();

                            if (!String.IsNullOrEmpty(branchIdStr) &&
                                (String.IsNullOrEmpty(defaultComp) ||
                                 String.IsNullOrEmpty(defaultFinalComp))) {
                                return false;
                            }
                            // The loop counter does not move the cursor. Without MoveNext every
                            // pass would re-read the first row.
                            res.MoveNext();
                        }
                    }
                }
                return true;
        }

        /// <summary>
        /// Clicks item 103 and then item 45 in that order, then releases the item wrappers in
        /// reverse order of lookup.
        /// </summary>
        void RepairVisibilityBug(SAPbouiCOM.Form form) {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item UseMaterialBreakdown = items.Item("103");
            SAPbouiCOM.Item MaterialBreakdownLine = items.Item("45");
            try {
                UseMaterialBreakdown.Click();
                MaterialBreakdownLine.Click();
            }
            finally {
                Memory.ReleaseComObject(MaterialBreakdownLine);
                Memory.ReleaseComObject(UseMaterialBreakdown);
                Memory.ReleaseComObject(items);
            }
        }
		
        /// <summary>
        /// Reads only the first OADM row. It returns false when there are no rows.
        /// </summary>
        bool AreBranchesEnabled() {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OADM";
                qm.SetSimpleResultFields("MltpBrnchs");

                using (CTRecordset res = qm.ExecuteSimpleParameters(string.Empty)) {
                    int resultCount = res.RecordCount;
                    if (resultCount == 0)
                        return false;
                    // Only the exact string "Y" counts as enabled. Any other value, including a
                    // lowercase "y", gives false.
                    return res.Fields.Item("MltpBrnchs").Value.ToString() == "Y";
                }
        }

        /// <summary>
        /// Queries the database on each call, so the form follows the current branch setting.
        /// Exactly one group is visible at a time: the six MRP label, link and textbox items when
        /// branches are off, and CompCnfBtn when they are on.
        /// </summary>
        void SetBranchComponentsRelatedControls(SAPbouiCOM.Form form) {
            bool branchesEnabled = AreBranchesEnabled();
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item MrpDImLbl = items.Item("MrpDImLbl");
            SAPbouiCOM.Item MrpDImLnk = items.Item("MrpDImLnk");
            SAPbouiCOM.Item MrpDImTbx = items.Item("MrpDImTbx");
            SAPbouiCOM.Item MrpHImLbl = items.Item("MrpHImLbl");
            SAPbouiCOM.Item MrpHImLnk = items.Item("MrpHImLnk");
            SAPbouiCOM.Item MrpHImTbx = items.Item("MrpHImTbx");
            SAPbouiCOM.Item CompCnfBtn = items.Item("CompCnfBtn");

            try {
                MrpDImLbl.Visible = branchesEnabled == false;
                MrpDImLnk.Visible = branchesEnabled == false;
                MrpDImTbx.Visible = branchesEnabled == false;
                MrpHImLbl.Visible = branchesEnabled == false;
                MrpHImLnk.Visible = branchesEnabled == false;
                MrpHImTbx.Visible = branchesEnabled == false;
                CompCnfBtn.Visible = branchesEnabled == true;
            }
            finally {
                Memory.ReleaseComObject(CompCnfBtn);

                Memory.ReleaseComObject(MrpHImTbx);
                Memory.ReleaseComObject(MrpHImLnk);
                Memory.ReleaseComObject(MrpHImLbl);

                Memory.ReleaseComObject(MrpDImTbx);
                Memory.ReleaseComObject(MrpDImLnk);
                Memory.ReleaseComObject(MrpDImLbl);
                Memory.ReleaseComObject(items);
            }
        }

        
        /// <summary>
        /// Enables SvCsCvCbx and SaveLogCbx only while EnNwCsCbx is checked. Unchecking it disables
        /// both boxes but leaves their checked state unchanged.
        /// </summary>
        void SetSaveCsvCheckbox(SAPbouiCOM.Form form) {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item UseMaterialBreakdown = items.Item("EnNwCsCbx");
            SAPbouiCOM.Item SaveCsvOfMaterialBreakdown = items.Item("SvCsCvCbx");
            SAPbouiCOM.Item SaveLogCbx = items.Item("SaveLogCbx");

            // Casting Specific to CheckBox gives access to the Checked state, which the plain Item
            // does not expose.
            SAPbouiCOM.CheckBox specific = UseMaterialBreakdown.Specific as SAPbouiCOM.CheckBox;
            try {
                if (specific.Checked) {
                    SaveCsvOfMaterialBreakdown.Enabled = true;
                    SaveLogCbx.Enabled = true;
                }
                else {
                    SaveCsvOfMaterialBreakdown.Enabled = false;
                    SaveLogCbx.Enabled = false;
                }
            }
            finally {
                Memory.ReleaseComObject(specific);
                Memory.ReleaseComObject(SaveLogCbx);
                Memory.ReleaseComObject(SaveCsvOfMaterialBreakdown);
                Memory.ReleaseComObject(UseMaterialBreakdown);
                Memory.ReleaseComObject(items);
            }
        
        }

        #endregion PRIVATE

        public void SetAdditionalPropertiesForItems(SAPbouiCOM.Form form)
        {
            // Specific is read as dynamic, so the ExpandType member is resolved at run time
            // against whatever control DfltPrtyC is.
            dynamic DfltPrtyC = form.Items.Item("DfltPrtyC").Specific;
            // et_ValueOnly makes the control show only the value and not its description.
            DfltPrtyC.ExpandType = SAPbouiCOM.BoExpandType.et_ValueOnly;
        }
    }
}
