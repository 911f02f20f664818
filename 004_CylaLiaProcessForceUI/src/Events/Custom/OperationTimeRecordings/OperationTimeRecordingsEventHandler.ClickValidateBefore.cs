/*
 * Handles "before" item events for the operation time recording form and supplies helpers for its
 * copy-to flow. A click is blocked while a child form, whose UID is kept in the ChildFrmID user
 * data source, is still open; that form is brought to the front, and a stale UID is cleared. The
 * copy-to button is blocked when the header's U_Closed is "Y". Editing the working-hours column
 * parses the cell as a time span, writes it to the matching line of a document rebuilt from the
 * form and reloads the form, while unparsable text cancels the event.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Messages;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Query;
using CylaLia.ProcessForce.API.Core.UI.DataSources;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.CountingBox;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionOrder;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    partial class OperationTimeRecordingsEventHandler : ApplicationItemEvent
    {
        #region helper
        /// <summary>
        /// Returns the first column of every row from the technology query as strings, or an empty
        /// list when there are no rows; both arguments go through Convert.ToInt32, which throws on
        /// non-numeric text.
        /// </summary>
        private List<string> GetLineNumsForOperation(string docentry, string doclinenum)
        {

            using (CTRecordset rst = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetLineNumsForOperation(String.Empty, Convert.ToInt32(docentry), Convert.ToInt32(doclinenum)))
            {
                List<string> lst = new List<string>();
                if (rst.RecordCount == 0)
                {
                    return lst;
                }
                // The loop is bounded by RecordCount and reads the current row before MoveNext
                // advances to the next one.
                for (int i = 0; i < rst.RecordCount; i++)
                {
                    lst.Add(rst.Fields.Item(0).Value.ToString());
                    rst.MoveNext();
                }

                return lst;
            }

        }

        /// <summary>
        /// Same query and row walk as GetLineNumsForOperation, but each field value is added to a
        /// list of ints instead of being converted to text.
        /// </summary>
        private List<int> GetLineNumsForOperationInt(string docentry, string doclinenum)
        {

            using (CTRecordset rst = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetLineNumsForOperation(String.Empty, Convert.ToInt32(docentry), Convert.ToInt32(doclinenum)))
            {
                List<int> lst = new List<int>();
                if (rst.RecordCount == 0)
                {
                    return lst;
                }
                for (int i = 0; i < rst.RecordCount; i++)
                {
                    lst.Add(rst.Fields.Item(0).Value);
                    rst.MoveNext();
                }

                return lst;
            }

        }

        private void CopyToAdtUDO(Form frm)
        {
            // Convert.ToInt32 below throws if this DocEntry is empty.
            string docentry = frm.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("DocEntry", 0).Trim();
            IOperationTimeRecordingAdjustment oUDO = UdoFactoryClass.CreateDocument(String.Empty,ObjectTypes.OT_OperationTimeRecordingAdjustment);
            oUDO.CreateAdjustmentFromOperationTimeRecordings(Convert.ToInt32(docentry));
            // GetDefaultSeriesForDocument returns the series and fills docno through the ref
            // argument. Both values are set through an `as` cast, which yields null if the factory
            // returns another type.
            int docno = 0;
            (oUDO as OperationTimeRecordingAdjustment).Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(String.Empty), "DORBEFEN_OperTRecAdj", ref docno);
            (oUDO as OperationTimeRecordingAdjustment).DocNum = docno;
            
            // The adjustment is only loaded into a newly opened form here and is not added to the
            // database.
            Form frmAdt = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            oUDO.LoadToForm(frmAdt);

        }

        private void ReloadCopyToButton(ButtonCombo btn)
        {
            // Removing index 0 until the list is empty clears every earlier entry, so repeated
            // calls leave exactly one option, TOADT.
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyTo");
            btn.ValidValues.Add("TOADT", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyToAdt"));
        }

        #endregion

        #region before

        [LogAspect(ExceptionThrown = LogExceptionThrown.ReplaceWithWarning, ExceptionThrownSeverity = LogLevel.Warning)]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            string ChildFrmID = frm.DataSources.UserDataSources.Item("ChildFrmID").Value;
            if (!string.IsNullOrEmpty(ChildFrmID))
            {
                try
                {
                    // If the child form still exists, it gets focus and the click is cancelled. If
                    // Item throws because that form is gone, the catch clears the UID so later
                    // clicks go through. Either way, the CpyTo check below still runs.
                    ConnectionHolder.Application.Forms.Item(ChildFrmID).Select();
                    SetBubbleEvent(false);
                }
                catch
                {
                    frm.DataSources.UserDataSources.Item("ChildFrmID").Value = "";
                }


            }

            if (itemEvent.ItemUID == "CpyTo")
            {
                // Copying is refused for a closed recording.
                if (frm.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("U_Closed", 0).Trim() == "Y")
                {
                    this.SetBubbleEvent(false);
                    return;
                }
            }

        }

        [LogAspect(ExceptionThrown = LogExceptionThrown.ReplaceWithWarning, ExceptionThrownSeverity = LogLevel.Warning)]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed values in the decol column of the lines matrix are handled.
            if (itemEvent.ItemUID == "lines" && itemEvent.ColUID == "decol")
            {
                if (itemEvent.ItemChanged)
                {
                    Form frm = itemEvent.CurrentForm;
                    TimeSpan? hours;
                    // On success, hours is read with .Value, so the parser is relied on to set it
                    // whenever it returns true.
                    if (TimeBookingTools.ConvertStringToTimeSpan((((Matrix)frm.Items.Item(itemEvent.ItemUID).Specific).GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText).Value.Trim(), out hours))
                    {
                        try
                        {
                            // The form is frozen during the rebuild and unfrozen in finally, even
                            // if loading fails.
                            frm.Freeze(true);
                            IOperationTimeRecording oUDO = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OT_OperationTimeRecording);
                            oUDO.LoadFromForm(frm);
                            // Matrix rows start at 1 and document lines at 0, so row 3 maps to
                            // line index 2.
                            oUDO.Lines.SetCurrentLine(itemEvent.Row - 1);
                            oUDO.Lines.U_WorkingHours = hours.Value;
                            oUDO.LoadToForm(frm);
                        }
                        finally
                        {
                            frm.Freeze(false);
                        }
                    }

                    else
                    {
                        // Cancelling the validation rejects text that is not a valid time.
                        this.SetBubbleEvent(false);
                    }
                }
            }
        }
        #endregion

    }
}
