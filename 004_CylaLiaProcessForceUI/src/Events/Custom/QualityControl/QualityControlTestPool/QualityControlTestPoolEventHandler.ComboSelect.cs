/*
 * Reacts after a combo box selection on the form registered for "DORBEFEN_QCPool", and branches on
 * which combo fired. Most branches follow one cycle: freeze the form, create a fresh test pool
 * document from the factory, load it from the form, adjust fields, then write it back with
 * LoadToForm. The form is unfrozen in a finally block, so an exception never leaves it frozen.
 * Exceptions go to ExceptionHandler.RegisterError instead of propagating. The transaction type
 * combo is handed to TransactionTypeComboBoxSelectedAfter, in another part of this partial class.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    using API.Documents.QualityControl.QualityControlTestPool;

    [EnableEvent("DORBEFEN_QCPool")]
    internal partial class QualityControlTestPoolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Handles the after-selection event, so LoadFromForm sees the value the user just picked
        /// in the combo.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Item UIDs that match no case fall through and leave the form untouched.
            switch (itemEvent.ItemUID)
            {
                case "StatusCmb":
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        try
                        {
                            // Freezing suspends redraw while several items change at once; the
                            // matching Freeze(false) is in the finally block.
                            form.Freeze(true);
                            // A new document object is built on every event, so no document state
                            // carries over between selections.
                            var test = (IQualityControlTestPool) API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Test_Document);
                            test.LoadFromForm(form);
                            string status = test.U_Status;
                            // Each known status enables only its own date box and stamps its own
                            // date field with the company date and time. For example, choosing
                            // "ST" enables StrDatTbx, disables the other four boxes and sets
                            // U_Start. Any other status changes nothing here, but the document is
                            // still written back.
                            switch (status)
                            {
                                case "CR":
                                    form.Items.Item("CrdDatTbx").Enabled = true;
                                    form.Items.Item("StrDatTbx").Enabled = false;
                                    form.Items.Item("OnHDatTbx").Enabled = false;
                                    form.Items.Item("WtNDatTbx").Enabled = false;
                                    form.Items.Item("CldDatTbx").Enabled = false;
                                    // The timestamp is overwritten every time this status is
                                    // selected again, not only the first time.
                                    test.U_Created = ConnectionHolder.GetCompanyDateTime("");

                                    break;
                                case "ST":
                                    form.Items.Item("CrdDatTbx").Enabled = false;
                                    form.Items.Item("StrDatTbx").Enabled = true;
                                    form.Items.Item("OnHDatTbx").Enabled = false;
                                    form.Items.Item("WtNDatTbx").Enabled = false;
                                    form.Items.Item("CldDatTbx").Enabled = false;
                                    test.U_Start = ConnectionHolder.GetCompanyDateTime("");
                                    break;
                                case "OH":
                                    form.Items.Item("CrdDatTbx").Enabled = false;
                                    form.Items.Item("StrDatTbx").Enabled = false;
                                    form.Items.Item("OnHDatTbx").Enabled = true;
                                    form.Items.Item("WtNDatTbx").Enabled = false;
                                    form.Items.Item("CldDatTbx").Enabled = false;
                                    test.U_OnHold = ConnectionHolder.GetCompanyDateTime("");
                                    break;
                                case "WN":
                                    form.Items.Item("CrdDatTbx").Enabled = false;
                                    form.Items.Item("StrDatTbx").Enabled = false;
                                    form.Items.Item("OnHDatTbx").Enabled = false;
                                    form.Items.Item("WtNDatTbx").Enabled = true;
                                    form.Items.Item("CldDatTbx").Enabled = false;
                                    test.U_WaitingNcmr = ConnectionHolder.GetCompanyDateTime("");
                                    break;
                                case "CL":
                                    form.Items.Item("CrdDatTbx").Enabled = false;
                                    form.Items.Item("StrDatTbx").Enabled = false;
                                    form.Items.Item("OnHDatTbx").Enabled = false;
                                    form.Items.Item("WtNDatTbx").Enabled = false;
                                    form.Items.Item("CldDatTbx").Enabled = true;
                                    test.U_Closed = ConnectionHolder.GetCompanyDateTime("");
                                    break;
                            }
                            // Writing the document back is what makes the new timestamp visible on
                            // the form.
                            test.LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    break;
                case "TstStsCmb":
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            var test = (IQualityControlTestPool)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Test_Document);
                            test.LoadFromForm(form);
                            string tstSts = test.U_TestStatus;
                            // Only "FL" and "PS" stamp the pass/fail date; any other test status
                            // leaves U_PassFailDate as it was.
                            if ((tstSts == "FL") || (tstSts == "PS"))
                                test.U_PassFailDate = ConnectionHolder.GetCompanyDateTime("");
                            test.LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                    }
                    break;
                case "SeriesCmb":
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        // In find mode no number is generated, so the series box is not
                        // overwritten while the form is being used to search.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            try
                            {
                                form.Freeze(true);
                                var test = (IQualityControlTestPool)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Test_Document);
                                // The document is loaded only to read the chosen Series; this
                                // branch never calls LoadToForm.
                                test.LoadFromForm(form);
                                // The 'as' cast yields null if the item is not an EditText, and
                                // the assignment below would then throw; the catch block reports
                                // that.
                                EditText testNum = form.Items.Item("SeriesTbx").Specific as EditText;
                                // Looks up the next document number for this object type within
                                // the selected series, then writes it straight into SeriesTbx.
                                int newDocNum = CylaLia.ProcessForce.UI.Events.Helpers.DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_QCPool", test.Series);
                                testNum.Value = newDocNum.ToString();

                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                    }
                    break;
                case "TrsTypCmb":
                    // ItemChanged is passed on so the helper can tell a real change from a
                    // reselection of the same value.
                    TransactionTypeComboBoxSelectedAfter(itemEvent.CurrentForm, itemEvent.ItemChanged);
                    break;
                case "MnfSerCmb":
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            var test = (IQualityControlTestPool)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Test_Document);
                            test.LoadFromForm(form);
                            // The selected series value is read here, before LoadToForm runs, and
                            // is written back to the data source afterwards.
                            string value = (form.Items.Item(itemEvent.ItemUID).Specific as ComboBox).Selected.Value;

                            // Linked manufacturing data is cleared only when the selection
                            // actually changed; picking the same series again keeps it.
                            if (itemEvent.ItemChanged)
                            {
                                // The order and operation belong to the previously chosen series,
                                // so they are reset to 0 or empty together with their display
                                // fields.
                                test.U_MnfOrder = 0;
                                test.U_MnfOprCode = "";

                                test.DS_ManufacturingDocNum = "";
                                test.DS_ManufacturingOperationName = "";
                                test.DS_ManufacturingOperationStatus = "";
                                test.DS_ManufacturingOperationTableCode = "";
                                test.DS_ManufacturingSeries = "";
                                test.LoadToForm(form);
                                // Set after LoadToForm so the chosen series ends up in TrMfSerDs,
                                // whatever LoadToForm wrote there before.
                                form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx = value;

                                // Control states are reapplied only when the test takes its
                                // parameters from the quality plan.
                                if (test.U_ParamsFromQPlan == API.Enumerators.YesNoType.YNY_YES)
                                {
                                    API.UI.Tools.FormTools.SetControlsOnQCTestPoolForm(form, test);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    break;
                // Batch and lot selections share one branch.
                case "MnfBtchCmb":
                case "MnfLotCmb":
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            // Same factory call as the other branches, with string.Empty passed as
                            // the first argument.
                            var qcTestPool = (IQualityControlTestPool)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Test_Document);
                            qcTestPool.LoadFromForm(form);
                            (qcTestPool as QualityControlTestPool).CalculateParametersFromQualityPlan();
                            // Parameters were recalculated from the quality plan for the new batch
                            // or lot before this write-back, so the form shows the recalculated
                            // values.
                            qcTestPool.LoadToForm(form);

                            // The check reads the flag from the document after the recalculation,
                            // so the control states match what was just written to the form.
                            if (qcTestPool.U_ParamsFromQPlan == API.Enumerators.YesNoType.YNY_YES)
                            {
                                API.UI.Tools.FormTools.SetControlsOnQCTestPoolForm(form, qcTestPool);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            // Runs on success and on error alike, so the form is always unfrozen
                            // when this branch ends.
                            form.Freeze(false);
                        }
                    }
                    break;
            }
        }
    }
}
