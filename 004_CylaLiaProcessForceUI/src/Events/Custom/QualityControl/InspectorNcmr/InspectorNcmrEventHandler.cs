/*
 * Handles SAP Business One item events for forms of type DORBEFEN_InsNcmr and keeps the form and
 * an IInspectorNcmr document in step. Each handler makes a fresh document through UdoFactoryClass
 * and fills it from the form with LoadFromForm. It then reads or changes fields and, where needed,
 * writes them back with LoadToForm. A press on the group link opens the matching inspector group
 * form, and edits to listed items refresh the form. Choose-from-list picks copy the chosen row
 * into the document. COM objects taken from the event are released in finally blocks, and errors
 * go to ExceptionHandler.RegisterError.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using CylaLia.ProcessForce.API.UI;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// The form type named here is the same string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_InsNcmr")]
    [Log]
    internal class InspectorNcmrEventHandler : ApplicationItemEvent
    {
        public InspectorNcmrEventHandler()
        {
            // Only a changed value in one of these four items makes OnValidateAfter rewrite the
            // form; add an item UID here to give its edits the same refresh.
            validatingControls = new List<string>();
            validatingControls.Add("insCodTbx");
            validatingControls.Add("empIdTbx");
            validatingControls.Add("insGrCTbx");
            validatingControls.Add("whsCodTbx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the insGrCLnk link item is handled; presses on any other item leave the event
            // alone.
            if (itemEvent.ItemUID == "insGrCLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The group code is taken from the form as it stands, so an edit that has not
                    // been saved is the one looked up.
                    IInspectorNcmr currentUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.NoRelationship);
                    (currentUdo as UIUDOBean).LoadFromForm(form);

                    // The bubble is cancelled before the lookup and stays cancelled even when no
                    // group matches or the lookup throws.
                    SetBubbleEvent(false);
                    // Gets the Code of the @DORBEFEN_OING row whose U_InsGrpCode equals the form's
                    // value; a null or empty result opens nothing.
                    var InspectorGroupUdoId = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OING", "Code", "U_InsGrpCode", currentUdo.U_InsGrpCode);
                    if (!String.IsNullOrEmpty(InspectorGroupUdoId))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_47", InspectorGroupUdoId, CylaLia.ProcessForce.API.Core.ObjectTypes.InspectorGroup_NCMR);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is fetched for every item and released at the end, not only for validated
            // items.
            Form form = itemEvent.CurrentForm;
            // ItemChanged limits the refresh to real edits, so leaving an unchanged field does
            // nothing.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IInspectorNcmr currentUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.NoRelationship);
                try
                {
                    // Freezing hides the redraw while the form is read into the document and
                    // written straight back; the finally block always unfreezes it, so an error
                    // cannot leave the form frozen.
                    form.Freeze(true);
                    (currentUdo as UIUDOBean).LoadFromForm(form);
                    (currentUdo as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // The failure is shown on the status bar and also registered with the
                    // exception handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            Memory.ReleaseComObject(form);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable selectedObjects = cflEvent.SelectedObjects;

            try
            {
                // A null selection or one with zero rows changes nothing, and the finally blocks
                // still run.
                if (selectedObjects != null)
                {
                    DataRows dataRows = selectedObjects.Rows;
                    if (dataRows.Count > 0)
                    {
                        try
                        {
                            // Only row 0 of the selection is used; each list UID maps its own
                            // source columns onto document fields, and any other list UID is
                            // ignored.
                            if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                IInspectorNcmr currentUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.NoRelationship);
                                (currentUdo as UIUDOBean).LoadFromForm(form);
                                // The picked group's code, name, remarks and table Code all come
                                // from the same row, so the shown group details match the chosen
                                // code.
                                currentUdo.U_InsGrpCode = selectedObjects.GetValue("U_InsGrpCode", 0);
                                currentUdo.DS_InspectorGroupName = selectedObjects.GetValue("U_InsGrpName", 0);
                                currentUdo.DS_InspectorGroupRemarks = selectedObjects.GetValue("U_InsGrpRemarks", 0);
                                currentUdo.DS_InspectorGroupTableCode = selectedObjects.GetValue("Code", 0);
                                (currentUdo as UIUDOBean).LoadToForm(form);
                                // A saved record is switched to update mode so the change can be
                                // saved; a form in add mode keeps that mode because the record is
                                // still new.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (cflEvent.ChooseFromListUID == "CFL_EmpId")
                            {
                                IInspectorNcmr currentUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.NoRelationship);
                                (currentUdo as UIUDOBean).LoadFromForm(form);
                                // empID is turned into text for U_EmployeeId, and the three name
                                // parts fill display fields.
                                currentUdo.U_EmployeeId = selectedObjects.GetValue("empID", 0).ToString();
                                currentUdo.DS_EmployeeFirstName = selectedObjects.GetValue("firstName", 0);
                                currentUdo.DS_EmployeeSecondName = selectedObjects.GetValue("middleName", 0);
                                currentUdo.DS_EmployeeLastName = selectedObjects.GetValue("lastName", 0);
                                (currentUdo as UIUDOBean).LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (cflEvent.ChooseFromListUID == "CFL_WhsCode")
                            {
                                IInspectorNcmr currentUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.NoRelationship);
                                (currentUdo as UIUDOBean).LoadFromForm(form);
                                currentUdo.U_WhsCode = selectedObjects.GetValue("WhsCode", 0);
                                currentUdo.DS_WarehouseName = selectedObjects.GetValue("WhsName", 0);
                                (currentUdo as UIUDOBean).LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            // The rows object is released here, before the outer finally releases
                            // the table, the event and the form.
                            Memory.ReleaseComObject(dataRows);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(selectedObjects);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for forms of type DORBEFEN_InsNcmr, the same name given to
            // EnableEvent on the class.
            return itemEvent.FormTypeEx == "DORBEFEN_InsNcmr";
        }
    }
}
