/*
 * Handles item presses and data-selection results on forms of type "DORBEFEN_Complaint". On an
 * item press it reads the form into a fresh complaint object. The quality-test checkbox then
 * either clears and disables the QC test field or enables it, and the link item opens the
 * referenced quality control test in place of the default handling. After a data selection, a
 * "DORBEFEN_CreateQCT" result opens a new quality control test form prefilled from the chosen
 * protocol code and from the complaint stored in FormDataHolder under "ComplUdo". A
 * "DORBEFEN_OpenQCT" result opens the selected test by its DocEntry.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using System;
using System.Linq;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    [EnableEvent("DORBEFEN_Complaint")]
    class ComplaintEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs for every pressed item, before the item UID is examined.
            SwitchFolder(itemEvent);
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "QltTstCbx")
                {

                    // The complaint is loaded from the form's current values, so the checkbox
                    // state read next is the one the user just set.
                    IComplaint udoCompl = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes._Complaint);
                    (udoCompl as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // Any value other than "Y", including an empty one, is treated as no quality
                    // test.
                    if (udoCompl.U_QualityTest != "Y")
                    {
                        try
                        {
                            // Redraw is suspended while the cleared value is written back, and the
                            // finally block unfreezes the form even if loading or disabling
                            // throws.
                            form.Freeze(true);
                            // Writing the emptied U_QcTest back to the form removes the stale test
                            // reference before the field is disabled.
                            udoCompl.U_QcTest = string.Empty;
                            (udoCompl as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                            form.Items.Item("QcTestTbx").Enabled = false;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        
                    }
                    else
                    {
                        form.Items.Item("QcTestTbx").Enabled = true;
                    }
                }
                else if (itemEvent.ItemUID == "QcTestLnk")
                {
                    
                    try
                    {
                        IComplaint udoCompl = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes._Complaint);
                        (udoCompl as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        
                        // The default link handling is suppressed before the empty check, so
                        // pressing the link with no test number does nothing at all.
                        base.SetBubbleEvent(false);
						
                        if (!string.IsNullOrEmpty(udoCompl.U_QcTest))
                        {                            
                            FormOpener.OpenDocumentForm("DORBEFEN_OQCT", udoCompl.U_QcTest.ToString(),CylaLia.ProcessForce.API.Core.ObjectTypes._QualityControlTest);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        // Errors in the link branch are registered here, while errors in the
                        // checkbox branch propagate after the form is released.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }               
            }
            finally
            {
                // The form COM object is released for every pressed item, whichever branch ran.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);                
            }

        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Only selections whose master form is a complaint form are handled, and null values
            // are ignored.
            if (evargs.MasterFormTypeEx == "DORBEFEN_Complaint" && evargs.Values != null)
            {
                if (evargs.Values.Count == 0)
                {
                    return;
                }
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {

                    Form frm = null;

                    var values = evargs.Values;

                    try
                    {
                        // Only the first selected entry is used and any further entries are
                        // ignored; an entry with no values is skipped.
                        if (values.Count > 0 && values[values.Keys[0]].Count > 0)
                        {
                            string PrclCode = (string)values[values.Keys[0]]["U_TestPrclCode"];
                            // If dispatching throws, frm stays null and the finally block skips
                            // unfreezing.
                            frm = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm(null);
                            frm.Freeze(true);
                            IQualityControlTest2 qualityControlTestDocument = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes._QualityControlTest) as IQualityControlTest2;
                            (qualityControlTestDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);

                            // If nothing is stored under this form UID and key, complaint is null,
                            // and the first property access throws into the catch below.
                            IComplaint complaint = (IComplaint)FormDataHolder.GetResource(FormUID, "ComplUdo");

                            qualityControlTestDocument.U_TestProtocolNo = PrclCode;
                            qualityControlTestDocument.U_TransType = complaint.U_TransType;
                            qualityControlTestDocument.U_RevCode = complaint.U_RevCode;
                            qualityControlTestDocument.U_WhsCode = complaint.U_WhsCode;
                            qualityControlTestDocument.U_PrjCode = complaint.U_PrjCode;
                            // The creation date comes from the company connection rather than from
                            // the local clock.
                            qualityControlTestDocument.U_Created = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate(string.Empty);
                            qualityControlTestDocument.U_Status = CylaLia.ProcessForce.API.Enumerators.QCDocumentStatus.Planned;
                            qualityControlTestDocument.U_BpCode = complaint.U_BpCode;
                            qualityControlTestDocument.U_ComplaintNo = complaint.U_ComplaintNo;
                            qualityControlTestDocument.DS_ComplaintNo = complaint.U_ComplaintNo.ToString();
                            qualityControlTestDocument.DS_ComplaintDocEntry = complaint.DocEntry;
                            qualityControlTestDocument.DS_ComplaintDocNo = complaint.DocNum.ToString();
                            qualityControlTestDocument.SetDefaultSeries();
                            if (!string.IsNullOrEmpty(complaint.U_DocNo))
                            {
                                // U_DocNo is copied to U_MnfOrder only when it converts to an
                                // integer. For example, "123" gives 123, while a non-numeric or
                                // out-of-range value throws inside Convert.ToInt32, is swallowed,
                                // and leaves U_MnfOrder as it was loaded.
                                try { qualityControlTestDocument.U_MnfOrder = Convert.ToInt32(complaint.U_DocNo); } catch { }
                            }
                            (qualityControlTestDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(frm);

                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The selector is disposed whether creation succeeded, failed or found no
                        // usable entry.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                        if (frm != null)
                        {
                            frm.Freeze(false);
                        }
                    }
                }

                // This check is separate from the creation branch, but a selection type cannot
                // match both.
                if (evargs.Type == "DORBEFEN_OpenQCT" && evargs.Values.Count > 0)
                {
                    // Only the first selected entry is opened, by its "DocEntry" value.
                    var DocEntry = evargs.Values.First();

                    FormOpener.OpenDocumentForm("DORBEFEN_OQCT", DocEntry.Value["DocEntry"].ToString(),CylaLia.ProcessForce.API.Core.ObjectTypes._QualityControlTest);
                }                 
             
            }

        }
    }
}
