/*
 * Handles the item events of the inspector NCMR form. Each handler reads the form into a fresh
 * header document from UdoFactoryClass, changes or reads that header, and writes it back with
 * LoadToForm, so the header object carries data between the form and the lookups. A pressed group
 * link opens the matching inspection table record. Edits to four key fields rebuild the form from
 * the header. Choose-from-list picks copy the selected row's fields into the header. COM objects
 * taken from the event are released in finally blocks so they are freed on error too.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// IPInspectorNCMR
    /// </summary>
    [EnableEvent("DORBEFEN_InsNcmr")]
    [Log]
    internal class InspectorNcmrEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InspectorNcmrEventHandler()
        {
            // OnValidateAfter refreshes the form only when one of these item UIDs reports a
            // changed value.
            validatingControls = new List<string>();
            validatingControls.Add("insCodTbx");
            validatingControls.Add("empIdTbx");
            validatingControls.Add("insGrCTbx");
            validatingControls.Add("whsCodTbx");
        }

        /// <summary>
        /// BEFORE ITEM PRESSED
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group link is handled on press; all other items fall through with no
            // effect.
            if (itemEvent.ItemUID == "insGrCLnk")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    API.Documents.QualityControl.InspectorNcmr.IInspectorNcmr header = UdoFactoryClass.CreateDocument("", ObjectTypes.IpInspectionNCMR);
                    // The header is read from the form here so the group code on screen is used
                    // for the lookup below.
                    header.LoadFromForm(form);
                    // Setting the bubble flag to false cancels the platform's default handling of
                    // the link press, so only the form opened below appears.
                    SetBubbleEvent(false);
                    // Finds the table record whose U_InsGrpCode equals the header's group code and
                    // returns its Code key. For example, group code QC1 stored under Code 7 yields
                    // "7".
                    var insGroup = QueryManager.ExecuteSimpleQuery<string>("SELECT Code FROM [@DORBEFEN_OING] where U_InsGrpCode=@Code", "@DORBEFEN_OING", "Code", "U_InsGrpCode", header.U_InsGrpCode);
                    // An empty or null result means no matching record, and then nothing opens.
                    if (!string.IsNullOrEmpty(insGroup))
                        FormOpener.OpenMasterDataForm("DORBEFEN_47", insGroup, ObjectTypes.IpInspectionTableMD, false);
                }
                catch (System.Exception ex)
                {
                    // The press was already cancelled above, so an error here leaves the link
                    // press with no visible effect apart from the registered error.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { Memory.ReleaseComObject(form); }
            }
        }

        /// <summary>
        /// AFTER VALIDATE
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is fetched before the condition, and the release at the end runs in every
            // case.
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                API.Documents.QualityControl.InspectorNcmr.IInspectorNcmr header = UdoFactoryClass.CreateDocument("", ObjectTypes.IpInspectionNCMR);
                try
                {
                    // Freezing stops the form redrawing while LoadToForm writes each field. The
                    // finally block unfreezes it even after an error, so the form is never left
                    // frozen.
                    form.Freeze(true);
                    // Reading and then writing the same header rewrites every bound field from the
                    // header's state after the edit.
                    header.LoadFromForm(form);
                    header.LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // The status bar message tells the user the refresh failed. RegisterError
                    // records the same exception.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { form.Freeze(false); }
            }
            // The form must be released here whether or not a refresh ran.
            Memory.ReleaseComObject(form);
        }

        /// <summary>
        /// AFTER CFL
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cfle = itemEvent.CFL_Event;
            // SelectedObjects holds the rows picked in the list. A null table or one without rows
            // is skipped, so nothing is copied.
            var dStoreHeader = cfle.SelectedObjects;
            try
            {
                if (dStoreHeader != null)
                {
                    var dStoreHeaderRows = dStoreHeader.Rows;
                    if (dStoreHeaderRows.Count > 0)
                    {
                        // This inner finally releases the Rows collection before the outer finally
                        // releases the table, event and form.
                        try
                        {
                            // The list UID decides which header fields are filled. An unknown UID
                            // changes nothing.
                            if (cfle.ChooseFromListUID == "CFL_GroupCode")
                            {
                                API.Documents.QualityControl.InspectorNcmr.IInspectorNcmr header = UdoFactoryClass.CreateDocument("", ObjectTypes.IpInspectionNCMR);
                                header.LoadFromForm(form);
                                // Only row 0 is read, so if several rows are picked only the first
                                // is used.
                                header.U_InsGrpCode = dStoreHeader.GetValue("U_InsGrpCode", 0);
                                header.DS_InspectorGroupName = dStoreHeader.GetValue("U_InsGrpName", 0);
                                header.DS_InspectorGroupRemarks = dStoreHeader.GetValue("U_InsGrpRemarks", 0);
                                header.DS_InspectorGroupTableCode = dStoreHeader.GetValue("Code", 0);
                                header.LoadToForm(form);
                                // Setting update mode marks the record as changed so it can be
                                // saved; add mode is kept because switching it would turn a new
                                // record into an update of one that does not exist yet; find mode is kept for the search.
                                if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (cfle.ChooseFromListUID == "CFL_EmpId")
                            {
                                API.Documents.QualityControl.InspectorNcmr.IInspectorNcmr header = UdoFactoryClass.CreateDocument("", ObjectTypes.IpInspectionNCMR);
                                header.LoadFromForm(form);
                                // The empID value is turned into text with ToString before it is
                                // stored as the employee id. The other fields are assigned as
                                // GetValue returns them.
                                header.U_EmployeeId = dStoreHeader.GetValue("empID", 0).ToString();
                                header.DS_EmployeeFirstName = dStoreHeader.GetValue("firstName", 0);
                                header.DS_EmployeeSecondName = dStoreHeader.GetValue("middleName", 0);
                                header.DS_EmployeeLastName = dStoreHeader.GetValue("lastName", 0);
                                header.LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (cfle.ChooseFromListUID == "CFL_WhsCode")
                            {
                                API.Documents.QualityControl.InspectorNcmr.IInspectorNcmr header = UdoFactoryClass.CreateDocument("", ObjectTypes.IpInspectionNCMR);
                                header.LoadFromForm(form);
                                // The warehouse code and name come from the same selected row, so
                                // the two stay consistent on the form.
                                header.U_WhsCode = dStoreHeader.GetValue("WhsCode", 0);
                                header.DS_WarehouseName = dStoreHeader.GetValue("WhsName", 0);
                                header.LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally { Memory.ReleaseComObject(dStoreHeaderRows); }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors from any branch, or from reading SelectedObjects, are registered here.
                // The finally block still releases all the COM objects.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { Memory.ReleaseComObject(dStoreHeader); Memory.ReleaseComObject(cfle); Memory.ReleaseComObject(form); }
        }

        /// <summary>
        /// HANDLE EVENT
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The handler claims an event only when the form type equals the id given in
            // EnableEvent.
            return itemEvent.FormTypeEx == "DORBEFEN_InsNcmr";
        }
    }
}
