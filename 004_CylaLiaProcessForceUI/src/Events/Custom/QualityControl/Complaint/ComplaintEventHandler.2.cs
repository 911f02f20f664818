/*
 * Handles item events on the complaint form: it can suppress matrix loads with a counter, and it
 * turns link clicks in three grids into opening the related record. The load handler treats the
 * "Load" user data source as a countdown, cancelling each load while it is positive. The link
 * handler rebuilds a complaint document from the form, moves the matching line collection to the
 * clicked row, looks up the key the target form expects and opens that form. Each link branch
 * releases the form COM object in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translation;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.UI;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.Core;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    [EnableEvent("DORBEFEN_Complaint")]
    class ComplaintEventHandler : ApplicationItemEvent
    {
        #region OnMatrixLoad
        [Log(AttributeExclude = true)]
        [ExtremelyTimed]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Any failure reading or parsing the counter is swallowed by the empty catch
                    // below, so the load then goes ahead as usual.
                    var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    // Example: with "2" stored, this load is cancelled and "1" is written back,
                    // the next is cancelled and "0" is written, and the third goes ahead.
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception) { }
            }
            catch (Exception) { throw; }
        }
        #endregion

        #region OnMatrixLinkPressed
        [Log(AttributeExclude = true)]
        [ExtremelyTimed()]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "cplRsnMtx")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // A new complaint object loaded from the form gives typed access to the
                        // matrix rows without reading matrix cells directly.
                        IComplaint complaints = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Complaint);
                        ((ProcessForce.API.Core.UIUDOBean)complaints).LoadFromForm(form);
                        // The event row is shifted down by one, so matrix row 1 selects line index
                        // 0.
                        complaints.Reasons.SetCurrentLine(itemEvent.Row - 1);
                        if (itemEvent.ColUID == "RsnCodCol")
                        {
                            // The default link is cancelled for this column before any lookup, so
                            // it stays suppressed even when the code is empty or not found. Other
                            // columns keep their default behaviour.
                            SetBubbleEvent(false);
                            if (!string.IsNullOrEmpty(complaints.Reasons.U_RsnCode))
                            {
                                // The grid holds the reason code, but the master-data form is
                                // opened by the record's Code, so the Code is looked up in
                                // @DORBEFEN_OCRS first.
                                string reasonCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OCRS", "Code", "U_RsnCode", complaints.Reasons.U_RsnCode);
                                if (!string.IsNullOrEmpty(reasonCode))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_CRS", reasonCode,ObjectTypes.ComplaintReason);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are registered rather than rethrown, so a failed lookup or open
                        // does not propagate out of this event.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
                else if (itemEvent.ItemUID == "cplBnMtx")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        IComplaint complaints = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Complaint);
                        ((ProcessForce.API.Core.UIUDOBean)complaints).LoadFromForm(form);
                        // The same one-row shift as in the reasons grid applies here.
                        complaints.Batches.SetCurrentLine(itemEvent.Row - 1);
                        if (itemEvent.ColUID == "batchCol")
                        {
                            SetBubbleEvent(false);
                            if (!string.IsNullOrEmpty(complaints.Batches.U_Batch))
                            {
                                // The additional batch details record is found by item and batch
                                // together, so the complaint's header item code goes with the
                                // row's batch.
                                string BatchcCode = QualityControlTools.GetAdditionalBatchDetailsCode("", complaints.U_ItemCode,complaints.Batches.U_Batch);
                                if (!string.IsNullOrEmpty(BatchcCode))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_85", BatchcCode, ObjectTypes.DORBEFEN_AdditionalBatchDetails);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
                else if (itemEvent.ItemUID == "cplSnMtx")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        IComplaint complaints = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Complaint);
                        ((ProcessForce.API.Core.UIUDOBean)complaints).LoadFromForm(form);
                        complaints.SerialNumbers.SetCurrentLine(itemEvent.Row - 1);
                        // This branch checks no column, so a link in any column of the serial grid
                        // opens the details. OSRN is queried by item code and system number to get
                        // AbsEntry, the key the built-in serial number details form is opened
                        // with.
                        int AbsEntry = QueryManager.ExecuteSimpleQuery<int>("", "OSRN", "AbsEntry", new string[] { "ItemCode", "SysNumber" }, new object[] { complaints.U_ItemCode, complaints.SerialNumbers.U_SysNumber });
                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_SerialNumbersDetails, "", AbsEntry.ToString());
                        // Unlike the other branches, the event is cancelled only after the form
                        // has opened. With no catch here, a failure leaves the default behaviour
                        // in place and the exception goes on to the outer handler.
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                // The outer handler only rethrows, so exceptions that are not handled in a branch
                // reach the caller.
                throw;
            }
        }
        #endregion
    }
}
