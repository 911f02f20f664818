/*
 * Handles the after-event of choose-from-list lookups on one form, copying the chosen rows into
 * the form's document. Most branches follow the same pattern: the form is frozen, a document
 * object comes from UdoFactoryClass, LoadFromForm reads the current form values into it, the code
 * changes a few fields, and LoadToForm writes everything back before the form is unfrozen. The
 * CFL_CreateQualityControlTest branch instead opens a second form and fills it with the chosen
 * test protocol and this document's batch number, then selects that form's default series. A form
 * in OK mode is switched to update mode first, so the change counts as an edit.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    using API.Documents.AdditionalBatchDetails;
    using global::CylaLia.Core.UI.Events;
    using global::CylaLia.ProcessForce.API.Core;
    using global::CylaLia.ProcessForce.API.Core.Factory;
    using global::CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;

    /// <summary>
    /// EnableEvent ties this handler to the form id it is given, and the PostSharp Log attribute
    /// adds logging around the methods.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_AdtBtch")]
    [Log(AttributePriority = 1)]
    public class AdditionalBatchDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Works on cfl_event.ChooseFromListUID, and any id not listed in the switch is ignored.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl_event = itemEvent.CFL_Event;
                // With no selection, for example when the list is closed without a choice, the
                // handler returns before touching the form.
                if (cfl_event.SelectedObjects == null)
                {
                    return;
                }
                Form form = itemEvent.CurrentForm;
                // Writing values while the form stays in OK mode would not mark it as changed, so
                // the form is put into update mode before any branch runs.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                switch (cfl_event.ChooseFromListUID)
                {
                    case "DORBEFEN_CountryCode":
                        // Freezing stops the form redrawing during the writes, and the finally
                        // block unfreezes it even if loading or writing throws.
                        form.Freeze(true);
                        try
                        {
                            // Loading the whole form first means LoadToForm writes back every
                            // other field unchanged and alters only U_Origin.
                            var UDO = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.AdditionalBatchDetails) as API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;

                            (UDO as API.Core.UIUDOBean).LoadFromForm(form);
                            // Only the Code column of the first selected row is used, even if
                            // several rows were chosen.
                            UDO.U_Origin = cfl_event.SelectedObjects.GetValue("Code", 0).ToString();
                            (UDO as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }


                        break;


                    case "CFL_AttBPCode":
                        try
                        {
                            form.Freeze(true);

                            var UDO = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.AdditionalBatchDetails) as API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
                            (UDO as API.Core.UIUDOBean).LoadFromForm(form);
                            // The code subtracts one from the event row, so a click on matrix row
                            // 3 edits attachment line index 2.
                            UDO.Attachments.SetCurrentLine(itemEvent.Row - 1);

                            // The business partner code and name both come from the first selected
                            // row and go onto the same attachment line.
                            UDO.Attachments.U_BPCode = cfl_event.SelectedObjects.GetValue("CardCode", 0).ToString();
                            UDO.Attachments.U_BPName = cfl_event.SelectedObjects.GetValue("CardName", 0).ToString();

                            (UDO as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                        break;

                    case "CFL_PrpCode":
                        try
                        {
                            form.Freeze(true);

                            var AdditionalBatchDetails = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.AdditionalBatchDetails) as API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
                            (AdditionalBatchDetails as API.Core.UIUDOBean).LoadFromForm(form);

                            // Handles a multi-row selection, where each chosen property gets its
                            // own line.
                            for (var i = 0; i < cfl_event.SelectedObjects.Rows.Count; i++)
                            {
                                if (i == 0)
                                {
                                    // Only the first selection is aimed at the row the user
                                    // clicked.
                                    AdditionalBatchDetails.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    // The code is written first, then the name, unit and the two
                                    // dates. Each date is formatted as yyyyMMdd text, or left
                                    // empty when the column holds null.
                                    AdditionalBatchDetails.Properties.U_PrpCode = cfl_event.SelectedObjects.GetValue("U_PrpCode", i).ToString();
                                    (AdditionalBatchDetails.Properties as AdditionalBatchDetailsProperties).DS_PrpName = cfl_event.SelectedObjects.GetValue("U_PrpName", i).ToString();
                                    (AdditionalBatchDetails.Properties as AdditionalBatchDetailsProperties).DS_PrpUoM = cfl_event.SelectedObjects.GetValue("U_UoM", i).ToString();
                                    (AdditionalBatchDetails.Properties as AdditionalBatchDetailsProperties).DS_PrpAddDate = cfl_event.SelectedObjects.GetValue("CreateDate", i) != null ? cfl_event.SelectedObjects.GetValue("CreateDate", i).ToString("yyyyMMdd") : "";
                                    (AdditionalBatchDetails.Properties as AdditionalBatchDetailsProperties).DS_PrpUpdateDate = cfl_event.SelectedObjects.GetValue("UpdateDate", i) != null ? cfl_event.SelectedObjects.GetValue("UpdateDate", i).ToString("yyyyMMdd") : "";
                                    // Add is called after each selection. Later selections never
                                    // call SetCurrentLine, so they write into whatever line is
                                    // current after the previous Add.
                                    AdditionalBatchDetails.Properties.Add();
                                    // The continue keeps the first selection from also running the
                                    // general block below, which would write it a second time.
                                    continue;
                                }

                                // Uses the same columns and date rules as the first selection.
                                AdditionalBatchDetails.Properties.U_PrpCode = cfl_event.SelectedObjects.GetValue("U_PrpCode", i).ToString();
                                (AdditionalBatchDetails.Properties as AdditionalBatchDetailsProperties).DS_PrpName = cfl_event.SelectedObjects.GetValue("U_PrpName", i).ToString();
                                (AdditionalBatchDetails.Properties as AdditionalBatchDetailsProperties).DS_PrpUoM = cfl_event.SelectedObjects.GetValue("U_UoM", i).ToString();
                                (AdditionalBatchDetails.Properties as AdditionalBatchDetailsProperties).DS_PrpAddDate = cfl_event.SelectedObjects.GetValue("CreateDate", i) != null ? cfl_event.SelectedObjects.GetValue("CreateDate", i).ToString("yyyyMMdd") : "";
                                (AdditionalBatchDetails.Properties as AdditionalBatchDetailsProperties).DS_PrpUpdateDate = cfl_event.SelectedObjects.GetValue("UpdateDate", i) != null ? cfl_event.SelectedObjects.GetValue("UpdateDate", i).ToString("yyyyMMdd") : "";
                                AdditionalBatchDetails.Properties.Add();
                            }

                            (AdditionalBatchDetails as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        finally { form.Freeze(false); }
                        break;

                    case "CFL_WordCode":

                        try
                        {
                            form.Freeze(true);

                            var AdditionalBatchDetails = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.AdditionalBatchDetails) as API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
                            (AdditionalBatchDetails as API.Core.UIUDOBean).LoadFromForm(form);

                            // Only the iteration with i equal to zero writes anything, so just the
                            // first selected row is copied onto the clicked line and no lines are
                            // added.
                            for (var i = 0; i < cfl_event.SelectedObjects.Rows.Count; i++)
                            {
                                if (i == 0)
                                {
                                    AdditionalBatchDetails.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    AdditionalBatchDetails.Properties.U_WordCode = cfl_event.SelectedObjects.GetValue("U_WordCode", i).ToString();
                                    (AdditionalBatchDetails.Properties as AdditionalBatchDetailsProperties).DS_WordName = cfl_event.SelectedObjects.GetValue("U_WordName", i).ToString();
                                }

                            }

                            (AdditionalBatchDetails as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        finally { form.Freeze(false); }

                        break;

                    case "CFL_WordCode2":

                        try
                        {
                            form.Freeze(true);

                            var AdditionalBatchDetails = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.AdditionalBatchDetails) as API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
                            (AdditionalBatchDetails as API.Core.UIUDOBean).LoadFromForm(form);

                            for (var i = 0; i < cfl_event.SelectedObjects.Rows.Count; i++)
                            {
                                if (i == 0)
                                {
                                    AdditionalBatchDetails.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    // Takes the same U_WordCode and U_WordName columns as
                                    // CFL_WordCode but stores them in U_ActualWordValue and
                                    // DS_ActiveWordName instead.
                                    AdditionalBatchDetails.Properties.U_ActualWordValue = cfl_event.SelectedObjects.GetValue("U_WordCode", i).ToString();
                                    (AdditionalBatchDetails.Properties as AdditionalBatchDetailsProperties).DS_ActiveWordName = cfl_event.SelectedObjects.GetValue("U_WordName", i).ToString();
                                }

                            }

                            (AdditionalBatchDetails as API.Core.UIUDOBean).LoadToForm(form);
                        }

                        finally { form.Freeze(false); }



                        break;

                    case "CFL_CreateQualityControlTest":
                        // The protocol code is read from the first selected row before the second
                        // form opens.
                        var TestProcedureCode = cfl_event.SelectedObjects.GetValue("U_TestPrclCode", 0).ToString();

                        // This document is loaded only to read U_DistNumber, which later becomes
                        // the batch of the new test, and nothing is written back to this form.
                        var AdditionalBatchDetail = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.AdditionalBatchDetails) as API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
                        (AdditionalBatchDetail as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                        // The new form is opened outside the try block, so if opening it fails the
                        // error goes to the outer catch and its finally steps do not run.
                        var oForm = global::CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm(null);
                        try
                        {
                            // Index 6 is a zero-based position, so the seventh entry in the combo
                            // box is selected.
                            oForm.Freeze(true);
                            (oForm.Items.Item("TrsTypCmb").Specific as SAPbouiCOM.ComboBox).Select(6, BoSearchKey.psk_Index);

                            // Loading from the freshly opened form keeps its defaults. Only the
                            // protocol, the transaction type and the batch on the current Batches
                            // line are then overwritten before LoadToForm.
                            var qualityControlTest = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTest) as API.Documents.QualityControl.Test.QualityControlTest2.IQualityControlTest2;
                            (qualityControlTest as API.Core.UIUDOBean).LoadFromForm(oForm);
                            qualityControlTest.U_TestProtocolNo = TestProcedureCode;
                            qualityControlTest.U_TransType = "BT";
                            qualityControlTest.Batches.U_Batch = AdditionalBatchDetail.U_DistNumber;

                            (qualityControlTest as API.Core.UIUDOBean).LoadToForm(oForm);

                            (oForm.Items.Item("MnfSerCmb").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_View);
                        }
                        catch (Exception e)
                        {
                            // Errors while filling the new form are reported and displayed instead
                            // of thrown, so the steps in finally still show the form.
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                        }
                        finally
                        {
                            // Unfreezing and showing happen in finally, so the user sees the new
                            // form whether or not it was filled.
                            oForm.Freeze(false);
                            oForm.VisibleEx = true;
                            // Any failure while choosing the series is swallowed, which leaves the
                            // form open with whatever series it already had.
                            try
                            {
                                ComboBox SeriesCmb = oForm.Items.Item("SeriesCmb").Specific as ComboBox;
                                ValidValues SeriesItemValidValue = SeriesCmb.ValidValues;

                                // The default series id is compared as text with each valid value.
                                // For a default of 15, the first entry whose value is "15", say at
                                // index 2, is selected by index.
                                var defaultSeriesId = DocumentSeriesTools.GetDefaultSeries("DORBEFEN_QCTest");
                                var lookedValue = defaultSeriesId.ToString();
                                var count = SeriesItemValidValue.Count;
                                // If no valid value matches, no entry is selected.
                                for (var i = 0; i < count; i++)
                                {
                                    if (SeriesItemValidValue.Item(i).Value == lookedValue)
                                    {
                                        SeriesCmb.Select(i, BoSearchKey.psk_Index);
                                        break;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        break;
                }
            }
            catch (Exception)
            {
                // This rethrows the exception unchanged with its original stack trace, so callers
                // see the same failure as if there were no catch.
                throw;
            }

            return;
        }
    }
}
