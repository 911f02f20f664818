/*
 * Handles post-event item actions on the complaint form: combo selections, double clicks on the
 * attachment matrix, and field validation. Most branches follow one pattern. A complaint document
 * object from the factory reads the current form values through LoadFromForm, is edited, and is
 * written back with LoadToForm. Multi-field edits run with the form frozen, and each freeze is
 * undone in a finally block. Where a handler takes the form from the event, it releases that COM
 * reference in an outer finally, whichever branch ran.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Complaint;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    [EnableEvent("DORBEFEN_Complaint")]
    partial class ComplaintEventHandler : ApplicationItemEvent
    {
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;
            form = itemEvent.CurrentForm;
            // The outer try exists only so the finally below releases the form reference on every
            // path, including when no branch matches.
            try
            {
                // The branch runs only when ItemChanged is set, so events without a changed value
                // leave the partner fields untouched.
                if (itemEvent.ItemUID == "CplTypCmb" && itemEvent.ItemChanged)
                {
                    // The fresh document object carries the form's current values so they can be
                    // edited as properties.
                    var cplBean = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_Complaint) as API.Documents.QualityControl.Complaint.IComplaint;
                    try
                    {
                        cplBean.LoadFromForm(form);
                        switch (cplBean.U_ComplaintType)
                        {
                            case "C":
                            case "S":
                                cplBean.U_BpCode = "";
                                cplBean.DS_BpName = "";
                                cplBean.DS_BpContactName = "";
                                form.Items.Item("BpCodTbx").Enabled = true;
                                form.Items.Item("BpCPerTbx").Enabled = true;
                                break;
                            case "I":
                                cplBean.U_BpCode = "";
                                cplBean.DS_BpName = "";
                                cplBean.DS_BpContactName = "";
                                form.Items.Item("BpCodTbx").Enabled = false;
                                form.Items.Item("BpCPerTbx").Enabled = false;
                                break;
                        }
                        cplBean.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                else if(itemEvent.ItemUID == "StatusCmb")
                {
                    // This branch does not check ItemChanged, so it runs on every selection event
                    // from StatusCmb.
                    API.Documents.QualityControl.Complaint.Complaint.UpdateAutoManagedAttribute(form, true);
                }
                else if (itemEvent.ItemUID == "TrsTypCmb" && itemEvent.ItemChanged)
                {
                    var cplBean = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_Complaint) as API.Documents.QualityControl.Complaint.IComplaint;
                    try
                    {
                        // The freeze suppresses redraws while several values change, and the
                        // finally below always unfreezes, even after an error.
                        form.Freeze(true);
                        cplBean.LoadFromForm(form);
                        // The number is cleared on the document and in the DocNumDs user data
                        // source, so neither keeps the value picked under the previous transaction
                        // type.
                        cplBean.U_DocNo = "";
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("DocNumDs").Value = "";
                        cplBean.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "YoCnAlBtn" && itemEvent.ItemChanged)
                {
                    var cboButton = form.Items.Item("YoCnAlBtn").Specific as SAPbouiCOM.ButtonCombo;
                    try
                    {
                        // Only the QC entry triggers an action. Other entries just fall through to
                        // the caption reset.
                        if (cboButton.Selected.Value.Trim() == "QC")
                        {
                            ComplaintContextMenuEventHandler.CreateQCTest(form);
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The translated caption is restored after every selection, whether the QC
                        // test was created or an error was logged.
                        cboButton.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Complaint_YouCanAlso");
                    }
                }
                else if (itemEvent.ItemUID == "SeriesCmb" && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    API.Documents.QualityControl.Complaint.IComplaint cpltBean;
                    try
                    {
                        form.Freeze(true);
                        cpltBean = (API.Documents.QualityControl.Complaint.IComplaint)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_Complaint);
                        cpltBean.LoadFromForm(form);
                        SAPbouiCOM.EditText seriesEdit = form.Items.Item("SeriesTbx").Specific as SAPbouiCOM.EditText;
                        // The series is taken from the values just loaded off the form, so the
                        // number matches the newly selected series.
                        var nextDocNum = Helpers.DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_Complaint", cpltBean.Series);
                        seriesEdit.Value = nextDocNum.ToString();
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // Releases the form's COM reference, which the outer finally guarantees for every
                // combo event.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "cplAttMtx")
            {
                // A property cannot be passed by ref, so the flag is copied to a local. The helper
                // may change it, and the result is stored back.
                bool isFileDialogDisplayed = ComplaintForm.IsFileDialogDisplayed;
                Attachments.AttachmentsMatrixOnDoubleClickAfter("cplAttMtx", "fpathCol", API.Core.ObjectTypes.DORBEFEN_Complaint, itemEvent, ref isFileDialogDisplayed);
                ComplaintForm.IsFileDialogDisplayed = isFileDialogDisplayed;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;
            form = itemEvent.CurrentForm;
            try
            {
                // Defaults are applied only when the value changed, the control is in
                // validatingControls, and the form is not in find mode.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID) && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    var cpltBean = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_Complaint) as API.Documents.QualityControl.Complaint.IComplaint;
                    try
                    {
                        form.Freeze(true);
                        cpltBean.LoadFromForm(form);
                        // Each default (type C, status CR, transaction type PG) fills only an
                        // empty field, so values the user already chose are kept.
                        if (string.IsNullOrEmpty(cpltBean.U_ComplaintType))
                        {
                            cpltBean.U_ComplaintType = "C";
                        }
                        if(string.IsNullOrEmpty(cpltBean.U_Status))
                        {
                            cpltBean.U_Status = "CR";
                        }
                        if(string.IsNullOrEmpty(cpltBean.U_TransType))
                        {
                            cpltBean.U_TransType = "PG";
                        }
                        cpltBean.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // The failure is shown in the status bar and also registered, so it is
                        // both visible and logged.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // Released here just as in the combo handler, so validation of controls outside
                // the list also frees the form reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
