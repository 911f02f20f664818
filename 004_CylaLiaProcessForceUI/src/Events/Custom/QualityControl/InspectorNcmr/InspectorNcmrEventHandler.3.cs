/*
 * Handles item events on the inspector form. Each handler asks the factory for a new
 * IInspectorNcmr document and loads it from the form's current values. It then changes the
 * document or leaves it as is, and writes it back to the form so that the linked display fields
 * are refreshed. Pressing the group link looks up the group's Code and opens that group's master
 * data form. Changing one of four fields reloads the form, and a choose-from-list pick copies the
 * code and description columns into the document. COM objects taken from the event are released in
 * finally blocks.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    class InspectorNcmrEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only edits to these item UIDs start the reload in OnValidateAfter, so a field added to
        /// this list will also refresh the form when it changes.
        /// </summary>
        public InspectorNcmrEventHandler()
        {
            validatingControls = new List<string>();
            validatingControls.Add("insCodTbx");
            validatingControls.Add("empIdTbx");
            validatingControls.Add("insGrCTbx");
            validatingControls.Add("whsCodTbx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Presses on any other item are ignored here, and their bubbling is left as it was.
            if (itemEvent.ItemUID == "insGrCLnk")
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    IInspectorNcmr doc = (IInspectorNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OINS);
                    (doc as UIUDOBean).LoadFromForm(form);
                    // Bubbling is cancelled before the lookup runs, so the standard handling of
                    // the press is suppressed even when no group is found or the code below
                    // throws.
                    base.SetBubbleEvent(false);
                    // Gets Code from the @DORBEFEN_OING row whose U_InsGrpCode matches the
                    // document's value. An empty result, from no match or no group entered, opens
                    // nothing.
                    string groupCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OING", "Code", "U_InsGrpCode", doc.U_InsGrpCode);
                    if (!string.IsNullOrEmpty(groupCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_47", groupCode, ObjectTypes.DORBEFEN_OING, false);
                    }
                }
                catch (Exception exc)
                {
                    // Errors are registered rather than rethrown, so the event handler returns
                    // normally.
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    // The form is released on every path, including when the lookup fails.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // ItemChanged skips the reload when the field was left without its value changing.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IInspectorNcmr doc = (IInspectorNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OINS);
                try
                {
                    // Freezing hides the redraws while LoadToForm rewrites the items, and the
                    // finally block unfreezes the form even when loading fails.
                    form.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    // A failed refresh is shown on the status bar and is also registered.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            // The form is released whether or not the item is in the validating list.
            Memory.ReleaseComObject(form);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            DataTable selected = cfl.SelectedObjects;

            try
            {
                // A null or empty selection leaves the document and the form unchanged.
                if (selected != null)
                {
                    DataRows rows = selected.Rows;
                    if (rows.Count > 0)
                    {
                        try
                        {
                            // Each branch reads only row 0, so when several rows are chosen only
                            // the first one is applied.
                            if (cfl.ChooseFromListUID == "CFL_GroupCode")
                            {
                                IInspectorNcmr doc = (IInspectorNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OINS);
                                (doc as UIUDOBean).LoadFromForm(form);

                                doc.U_InsGrpCode = selected.GetValue("U_InsGrpCode", 0);
                                doc.DS_InspectorGroupName = selected.GetValue("U_InsGrpName", 0);
                                doc.DS_InspectorGroupRemarks = selected.GetValue("U_InsGrpRemarks", 0);
                                // The group table's own Code is stored apart from U_InsGrpCode.
                                doc.DS_InspectorGroupTableCode = selected.GetValue("Code", 0);
                                (doc as UIUDOBean).LoadToForm(form);
                                // A form in add mode stays in add mode, and any other mode becomes
                                // update mode so the new values are treated as a change to save.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (cfl.ChooseFromListUID == "CFL_EmpId")
                            {
                                IInspectorNcmr doc = (IInspectorNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OINS);
                                (doc as UIUDOBean).LoadFromForm(form);

                                // empID is converted with ToString, while the other columns are
                                // assigned as GetValue returns them.
                                doc.U_EmployeeId = selected.GetValue("empID", 0).ToString();
                                doc.DS_EmployeeFirstName = selected.GetValue("firstName", 0);
                                doc.DS_EmployeeSecondName = selected.GetValue("middleName", 0);
                                doc.DS_EmployeeLastName = selected.GetValue("lastName", 0);
                                (doc as UIUDOBean).LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (cfl.ChooseFromListUID == "CFL_WhsCode")
                            {
                                IInspectorNcmr doc = (IInspectorNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OINS);
                                (doc as UIUDOBean).LoadFromForm(form);

                                doc.U_WhsCode = selected.GetValue("WhsCode", 0);
                                doc.DS_WarehouseName = selected.GetValue("WhsName", 0);
                                (doc as UIUDOBean).LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            // The rows object is released here, and the outer finally releases the
                            // selection, the event and the form.
                            Memory.ReleaseComObject(rows);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                Memory.ReleaseComObject(selected);
                Memory.ReleaseComObject(cfl);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This limits the handler to events from forms of type DORBEFEN_InsNcmr.
            return itemEvent.FormTypeEx == "DORBEFEN_InsNcmr";
        }
    }
}
