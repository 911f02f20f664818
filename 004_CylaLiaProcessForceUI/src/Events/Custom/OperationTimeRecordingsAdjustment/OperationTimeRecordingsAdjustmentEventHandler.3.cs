/*
 * Handles combo selections on the time recordings adjustment form. The "CpyFrom" button combo
 * opens either a choose-from-list picker ("OTR") or a data selector of correction documents
 * ("ATR"). The "CpyTo" combo with "TOADT" validates the form's lines and then opens a new
 * adjustment document built from the current one. Changing the "oprstat" column of the "lines"
 * matrix copies the chosen status to the other rows in the same operation group, which
 * GetLineNumsForOperation finds through a query. Row edits move through DBDataSource offsets, so
 * the form is frozen while they run and the offset is reset in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;

using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.ResourceDailyPrecalculation;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    ///  OPERATION TIME RECORDINGS ADJUSTMENT
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only events with ItemChanged set are handled, and the item UID picks one of three
        /// branches. The "lines" branch also needs the "oprstat" column and a row above 0.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if(itemEvent.ItemChanged && itemEvent.ItemUID == "CpyFrom") 
                {                  
                    var frm = itemEvent.CurrentForm;
                    var cb = (ButtonCombo)frm.Items.Item(itemEvent.ItemUID).Specific;
                    // The value is trimmed before it is compared, so a padded combo value still
                    // matches "OTR" or "ATR".
                    var from = cb.Selected.Value.Trim();

                    EditText et = frm.Items.Item("HidCFLBtn").Specific as EditText;

                    ReloadCopyToButton(cb, "from");


                    if (from == "OTR")
                    {
                        // The hidden "HidCFLBtn" edit text acts as the picker host. Its
                        // choose-from-list UID and alias are set before the click, so the picker
                        // that opens searches by DocNum.
                        et.ChooseFromListUID = "DORBEFEN_OTR";
                        et.ChooseFromListAlias = "DocNum";

                        if (Application.Menus.Item("15883").Checked == true)  // display in column
                            FormTools.ClickPicker(frm, "HidCFLBtn"); 
                        else
                        {
                            SBOApplication.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            // When the menu is not checked, no picker opens; a warning is shown
                            // instead.
                            SetBubbleEvent(false);
                        }
                    }
                    else if (from == "ATR")
                    {
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_TimeCorrectionsList");
                        // The query returns five columns, and GridVisibles hides the first one
                        // (DocEntry) while showing the other four. The query and the array must
                        // keep the same length and order.
                        DataSelectorForm.DataTable = "SELECT \"DocEntry\", \"DocNum\", \"U_DocDate\", \"U_Ref2\", \"U_PostingDate\" FROM \"@DORBEFEN_OATR\"";
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        // The calling form's UID is passed so the selector knows which form the
                        // choice belongs to.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.GridVisibles = new bool[] {false, true, true, true, true };
                        DataSelectorForm.OpenForm("DORBEFEN_ATR", itemEvent, true);

                        SetBubbleEvent(false);
                    }
                }
                else if (itemEvent.ItemChanged && itemEvent.ItemUID == "CpyTo") 
                {
                    var frm = itemEvent.CurrentForm;
                    var cb = (ButtonCombo)frm.Items.Item(itemEvent.ItemUID).Specific;
                    var to = cb.Selected.Value.Trim();

                    ReloadCopyToButton(cb, "to");

                    if (to == "TOADT")
                    {
                        // The fresh document is filled from the form rather than loaded, so the
                        // check below sees the current unsaved line values.
                        var adjustmentUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ToTRecordingAdjustment2) as IOperationTimeRecordingAdjustment;
                        (adjustmentUDO as UIUDOBean).LoadFromForm(frm);

                        // Check lines quantity
                        if (adjustmentUDO.Lines.Where(l => (l as OperationTimeRecordingAdjustmentLines).IsRowFilled() && l.U_NrOfResources < 1).Count() == 0)
                        {
                            // The copy only runs when no filled row has U_NrOfResources below 1
                            // and DocEntry is above 0. For example, one filled row with 0
                            // resources shows the error. Valid rows with a DocEntry of 0 do
                            // nothing at all.
                            if (adjustmentUDO.DocEntry > 0)
                            {
                                CopyToAdtUDO(frm);
                                return;
                            }
                        }
                        else
                            SBOApplication.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_TimeRecordingNrOfRscMustBePositive"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                else if (itemEvent.ItemChanged && itemEvent.ItemUID == "lines" && itemEvent.ColUID == "oprstat" && itemEvent.Row > 0)
                {
                    var frm = itemEvent.CurrentForm;
                    var src = frm.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
                    var combo = frm.DataSources.UserDataSources.Item("OprStatus");
                    var m = (Matrix)frm.Items.Item(itemEvent.ItemUID).Specific;

                    try
                    {
                        // Set the status for all operations in the operation group to the same value as the operation segment with copyTo
                        frm.Freeze(true);
                        // Data source offsets are zero-based and matrix rows are one-based. Matrix
                        // row 3 therefore maps to offset 2.
                        src.Offset = itemEvent.Row - 1;
                        m.GetLineData(itemEvent.Row);   // musi być tu i źródło jest niewidoczne bez tego
                        // GetLineData copies the edited matrix row into its bound sources, which
                        // is how the new status can be read from "OprStatus".
                        var selectedOprstatus = combo.Value.Trim();

                        src.Offset = 0;
                        var currDocEntry = src.GetValue("U_MORDocEntry", itemEvent.Row - 1).Trim();
                        var currLineNum = src.GetValue("U_MORLineNum", itemEvent.Row - 1).Trim();
                        // Gets the line numbers that belong to the edited row's operation group.
                        var uuids = GetLineNumsForOperation(currDocEntry, currLineNum);

                        for (int i = 0; i < src.Size; i++)
                        {
                            // The edited row is skipped because it already holds the selected
                            // status.
                            if (i != itemEvent.Row - 1)
                            {
                                // Check if operation is in one group with copyTo segment
                                var consideredDocEntry = src.GetValue("U_MORDocEntry", i).Trim();
                                var consideredLineNum = src.GetValue("U_MORLineNum", i).Trim();
                                // Both U_MORDocEntry and the line number must match. An equal line
                                // number under a different U_MORDocEntry is left alone.
                                var isMatching = consideredDocEntry == currDocEntry && uuids.Contains(consideredLineNum);
                                if (isMatching)
                                {
                                    src.Offset = i;
                                    combo.Value = selectedOprstatus;
                                    // The offset and the user data source value are set first, and
                                    // SetLineData(i + 1) then writes them into matrix row i + 1.
                                    m.SetLineData(i + 1);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Doing this in finally keeps the form unfrozen and the offset at 0 even
                        // if a data source call throws.
                        src.Offset = 0;
                        frm.Freeze(false);
                    }

                }

            }
            catch (Exception ex)
            {
                throw;
            }


        }

        private List<string> GetLineNumsForOperation(string docentry, string doclinenum)
        {
            // Both ids are strings converted with Convert.ToInt32. An empty or non-numeric value
            // throws FormatException, which propagates out of the event handler.
            using (CTRecordset rs = Query.TechnologyQueries.GetLineNumsForOperation("", Convert.ToInt32(docentry), Convert.ToInt32(doclinenum)))
            {
                List <string> uuids = new List<string>();

                if (rs.RecordCount == 0)
                    return uuids;

                // Reads the first field of each record as a string and moves forward with
                // MoveNext. With no records the list stays empty, so no other rows are updated.
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    uuids.Add(rs.Fields.Item(0).Value.ToString());
                    rs.MoveNext();
                }

                return uuids;
            }
        }

        private void CopyToAdtUDO(Form frm)
        {
            // Pobierz numer dokumentu skąd robimy copyTo
            var currDocEntry = frm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("DocEntry", 0).Trim();

            // Przygotuj dokument
            IOperationTimeRecordingAdjustment adtUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ToTRecordingAdjustment2) as IOperationTimeRecordingAdjustment;
            // The new document is built from the stored source document. It is then given the
            // configured series and DocNum and loaded into a newly dispatched "DORBEFEN_87" form.
            adtUDO.CreateAdjustmentFromOperationTimeRecordingsAdjustment(Convert.ToInt32(currDocEntry));

            // Zmień automatycznie ustawioną serię na przewidzianą w konfiguracji
            int newdocnum = 0;
            (adtUDO as OperationTimeRecordingAdjustment).Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_OperTRecAdj", ref newdocnum);
            (adtUDO as OperationTimeRecordingAdjustment).DocNum = newdocnum;

            // Utwórz nowy formularz i załaduj do niego przygotowany dokument
            var newfrm = FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            (adtUDO as UIUDOBean).LoadToForm(newfrm);
        }
    }
}
