/*
 * Handles the general settings form: checks branch component setup before closing, recalculates or
 * resets fields after validation, and adjusts item visibility and combo display. When branches are
 * enabled and some branch lacks a default component, closing asks a Yes/No question and only "No"
 * cancels the close. After validation, edits on pane 100010 re-sum the supplier scorecard
 * percentages, clearing the PdcTLS field resets two tool list ids, and changing sapMrpEd reformats
 * the MRP due time. The helpers read the company and branch tables through QueryManager, and most
 * form and data-source COM references are released once used.
 */
using CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.BranchComponents;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using BranchesHelper = CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.BranchComponents.BranchComponentsEventHandler;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    partial class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the form closes, so calling SetBubbleEvent(false) here stops the close from
        /// happening.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                //Branch components part
                if (BranchesHelper.AreBranchesEnabled())
                {
                    // The question is asked only when branches are enabled and at least one branch
                    // is missing a default component or a default final component.
                    if (!BranchesHelper.AreComponentsForAllBranchesDefined())
                    {
                        // Default button is 2, and MessageBox returns the 1-based number of the
                        // pressed button, so 1 means "Yes" (close anyway) and 2 means "No".
                        var result = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_NotForAllBranchesTheComponentsAreDefinedInfo"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"));
                        if (result == 2)
                        {
                            // Choosing "No" vetoes the close and leaves the form open so the
                            // missing components can be entered; choosing "Yes" lets the close go
                            // ahead.
                            SetBubbleEvent(false);
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Clicks item "103" and then item "45" in that order, so focus ends on "45".
        /// </summary>
        private void RepairVisibilityBug(Form form)
        {
            var items = form.Items;
            var lbl = items.Item("103");
            var test = items.Item("45");
            // The finally block releases both items and the collection even if one of the clicks
            // throws.
            try
            {
                lbl.Click(BoCellClickType.ct_Regular);
                test.Click(BoCellClickType.ct_Regular);
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(test);
                DI.Tools.Memory.ReleaseComObject(lbl);
                DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Switches between two layouts from a single branch check: with branches enabled, the six
        /// MRP label/link/textbox items are hidden and CompCnfBtn is shown; with them disabled, the
        /// reverse.
        /// </summary>
        private void SetBranchComponentsRelatedControls(Form form)
        {
            var areBranchesEnabled = BranchesHelper.AreBranchesEnabled();

            var items = form.Items;
            var mrpDImLbl = items.Item("MrpDImLbl");
            var mrpDImLnk = items.Item("MrpDImLnk");
            var mrpDImTbx = items.Item("MrpDImTbx");
            var mrpHImLbl = items.Item("MrpHImLbl");
            var mrpHImLnk = items.Item("MrpHImLnk");
            var mrpHImTbx = items.Item("MrpHImTbx");
            var compCnfBtn = items.Item("CompCnfBtn");
            try
            {
                // All six MRP items take the inverse of the flag, while the button takes the flag
                // itself, so exactly one of the two groups is visible at any time.
                mrpDImLbl.Visible = !areBranchesEnabled;
                mrpDImLnk.Visible = !areBranchesEnabled;
                mrpDImTbx.Visible = !areBranchesEnabled;

                mrpHImLbl.Visible = !areBranchesEnabled;
                mrpHImLnk.Visible = !areBranchesEnabled;
                mrpHImTbx.Visible = !areBranchesEnabled;

                compCnfBtn.Visible = areBranchesEnabled;
            }
            finally
            {
                // References are released in the reverse order of retrieval, with the items
                // collection last.
                DI.Tools.Memory.ReleaseComObject(compCnfBtn);
                DI.Tools.Memory.ReleaseComObject(mrpHImTbx);
                DI.Tools.Memory.ReleaseComObject(mrpHImLnk);
                DI.Tools.Memory.ReleaseComObject(mrpHImLbl);
                DI.Tools.Memory.ReleaseComObject(mrpDImTbx);
                DI.Tools.Memory.ReleaseComObject(mrpDImLnk);
                DI.Tools.Memory.ReleaseComObject(mrpDImLbl);
                DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Makes the DfltPrtyC combo box display only the stored value instead of its description.
        /// </summary>
        public void SetAdditionalPropertiesForItems(Form form)
        {
            try
            {
                // Specific is typed as dynamic so ExpandType can be set without casting to a
                // specific control interface.
                dynamic dflCmb = form.Items.Item("DfltPrtyC").Specific;
                dflCmb.ExpandType = BoExpandType.et_ValueOnly;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after an item validates; the three independent checks below can each fire for the
        /// same event.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The scorecard fields are only re-summed while the form shows pane 100010.
                if (itemEvent.CurrentForm.PaneLevel == 100010)
                {
                    // Edit items whose validation triggers the total; they are item ids and differ
                    // from the data source ids that are summed.
                    var SupplierScorecardIds = new List<string>()
                    {
                        "SSCEEdt",
                        "SSCEQEdt",
                        "SSCLEdt",
                        "SSCCoEdt" ,
                        "SSCFQCEdt",
                        "SSCRetEdt" ,
                        "SSCOTEdt" ,
                        "SSCOQEdt" ,
                        "SSCUQEdt"
                    };
                    if (SupplierScorecardIds.Contains(itemEvent.ItemUID))
                    {
                        var form = itemEvent.CurrentForm;
                        SupplierScoreCardCalculateTotalPercentage(form);
                        DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                // The tool list reset runs only when PdcTLS actually changed and is now empty.
                if (itemEvent.ItemChanged)
                    if (itemEvent.ItemUID == "PdcTLS")
                    {
                        if (String.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText).Value))
                        {
                            var ds = itemEvent.CurrentForm.DataSources;
                            var uds = ds.UserDataSources;
                            var tlstId = uds.Item("U_TlstId");
                            var tlstIdEx = uds.Item("TlstId");

                            // Clearing the text also clears the stored ids: "-1" goes into
                            // U_TlstId and an empty string into TlstId.
                            tlstId.Value = "-1";
                            tlstIdEx.Value = "";
                            DI.Tools.Memory.ReleaseComObject(tlstId);
                            DI.Tools.Memory.ReleaseComObject(tlstIdEx);
                            DI.Tools.Memory.ReleaseComObject(uds);
                            DI.Tools.Memory.ReleaseComObject(ds);
                        }
                    }

                // The time conversion reads the SapMRPDue user data source rather than the edit
                // item, and writes the converted string back into that same source.
                if (itemEvent.ItemChanged)
                    if (itemEvent.ItemUID == "sapMrpEd")
                    {
                        var ds = itemEvent.CurrentForm.DataSources;
                        var uds = ds.UserDataSources;
                        var sapMrpLBlDue = uds.Item("SapMRPDue");
                        try
                        {
                            var str = sapMrpLBlDue.Value;
                            sapMrpLBlDue.Value = DateAndTimeConversionsToolClass.GetTimeStringFromString(str);
                        }
                        finally
                        {
                            DI.Tools.Memory.ReleaseComObject(sapMrpLBlDue);
                            DI.Tools.Memory.ReleaseComObject(uds);
                            DI.Tools.Memory.ReleaseComObject(ds);
                        }
                    }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the nine scorecard percentage sources and writes the sum into SSCTotal; for
        /// example, 30+20+10+10+10+5+5+5+5 gives "100", and 12.5 plus 87.5 gives "100".
        /// </summary>
        private void SupplierScoreCardCalculateTotalPercentage(Form form)
        {
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            // Declared outside the try block so the finally block can reach whichever source was
            // fetched last.
            UserDataSource SSCButtonUDS = null;
            try
            {
                // float.Parse uses the invariant culture, so "12.5" reads as 12.5 whatever the
                // user's locale is; an empty or non-numeric ValueEx makes it throw, and SSCTotal
                // is then left unchanged.
                float total = 0;

                SSCButtonUDS = uds.Item("SSCCmpl");
                total += float.Parse(SSCButtonUDS.ValueEx, CultureInfo.InvariantCulture.NumberFormat);
                Marshal.ReleaseComObject(SSCButtonUDS);

                SSCButtonUDS = uds.Item("SSCFQCT");
                total += float.Parse(SSCButtonUDS.ValueEx, CultureInfo.InvariantCulture.NumberFormat);
                Marshal.ReleaseComObject(SSCButtonUDS);

                SSCButtonUDS = uds.Item("SSCRet");
                total += float.Parse(SSCButtonUDS.ValueEx, CultureInfo.InvariantCulture.NumberFormat);
                Marshal.ReleaseComObject(SSCButtonUDS);

                SSCButtonUDS = uds.Item("SSCOnTime");
                total += float.Parse(SSCButtonUDS.ValueEx, CultureInfo.InvariantCulture.NumberFormat);
                Marshal.ReleaseComObject(SSCButtonUDS);

                SSCButtonUDS = uds.Item("SSCEarly");
                total += float.Parse(SSCButtonUDS.ValueEx, CultureInfo.InvariantCulture.NumberFormat);
                Marshal.ReleaseComObject(SSCButtonUDS);

                SSCButtonUDS = uds.Item("SSCLate");
                total += float.Parse(SSCButtonUDS.ValueEx, CultureInfo.InvariantCulture.NumberFormat);
                Marshal.ReleaseComObject(SSCButtonUDS);

                SSCButtonUDS = uds.Item("SSCEqQt");
                total += float.Parse(SSCButtonUDS.ValueEx, CultureInfo.InvariantCulture.NumberFormat);
                Marshal.ReleaseComObject(SSCButtonUDS);

                SSCButtonUDS = uds.Item("SSCUdQt");
                total += float.Parse(SSCButtonUDS.ValueEx, CultureInfo.InvariantCulture.NumberFormat);
                Marshal.ReleaseComObject(SSCButtonUDS);

                SSCButtonUDS = uds.Item("SSCOvQt");
                total += float.Parse(SSCButtonUDS.ValueEx, CultureInfo.InvariantCulture.NumberFormat);
                Marshal.ReleaseComObject(SSCButtonUDS);

                SSCButtonUDS = uds.Item("SSCTotal");
                // The total is written with invariant formatting, which gives a dot decimal
                // separator, e.g. 99.5 becomes "99.5".
                SSCButtonUDS.ValueEx = total.ToString(CultureInfo.InvariantCulture.NumberFormat);
                Marshal.ReleaseComObject(SSCButtonUDS);
                Marshal.FinalReleaseComObject(SSCButtonUDS);


            }
            finally
            {

                DI.Tools.Memory.ReleaseComObject(SSCButtonUDS);
                DI.Tools.Memory.ReleaseComObject(uds);
                DI.Tools.Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Returns false at the first OBPL row that has a branch id but lacks either U_DefaultComp
        /// or U_DefaultFinalComp; it returns true when no such row exists or the table is empty.
        /// </summary>
        bool AreComponentsForAllBranchesDefined() {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OBPL";
                qm.SetSimpleResultFields("BPLId", "U_DefaultComp", "U_DefaultFinalComp");

                // The recordset is disposed when the using block ends, including on the early
                // return inside the loop.
                using (CTRecordset res = qm.ExecuteSimpleParameters(string.Empty)) {
                    int resultCount = res.RecordCount;
                    if (resultCount != 0) {
                        for (int i = 0; i < resultCount; i++) {
                            var branchIdStr = res.Fields.Item("BPLId").Value.ToString();
                            var defaultComp = res.Fields.Item("U_DefaultComp").Value.ToString();
                            var defaultFinalComp = res.Fields.Item("U_DefaultFinalComp").Value.ToString();

                            // Rows with an empty BPLId are skipped; otherwise one missing
                            // component is enough to fail.
                            if (!String.IsNullOrEmpty(branchIdStr) &&
                                (String.IsNullOrEmpty(defaultComp) ||
                                 String.IsNullOrEmpty(defaultFinalComp))) {
                                return false;
                            }
                            // Advances the cursor; without it the same first row would be read
                            // resultCount times.
                            res.MoveNext();
                        }
                    }
                }
                return true;
        }

        /// <summary>
        /// Reads MltpBrnchs from the first OADM row; only the exact value "Y" counts as enabled,
        /// and an empty result gives false.
        /// </summary>
        bool AreBranchesEnabled() {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OADM";
                qm.SetSimpleResultFields("MltpBrnchs");

                using (CTRecordset res = qm.ExecuteSimpleParameters(string.Empty)) {
                    int resultCount = res.RecordCount;
                    if (resultCount == 0)
                        return false;
                    return res.Fields.Item("MltpBrnchs").Value.ToString() == "Y";
                }
        }
    }
}
