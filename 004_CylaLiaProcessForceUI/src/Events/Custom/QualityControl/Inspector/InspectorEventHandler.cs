/*
 * Handles item events on the inspector form in three ways: opening the linked inspector group's
 * master data form, refreshing the form after certain fields change, and copying choose-from-list
 * picks into the form. Each handler builds an inspector document through UdoFactoryClass and fills
 * it from the form with LoadFromForm. It then reads or changes fields on that document and, where
 * the form must show the result, writes it back with LoadToForm. COM objects taken from the event
 * are released in finally blocks when each handler ends.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Handles item events for the form type DORBEFEN_Inspector; HandleEvent limits processing to the
    /// same type.
    /// </summary>
    [EnableEvent("DORBEFEN_Inspector")]
    class InspectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills validatingControls with the four text boxes whose changed values make
        /// OnValidateAfter reload the form; validation on any other control is ignored.
        /// </summary>
        public InspectorEventHandler()
        {
            validatingControls = new List<string>();
            validatingControls.Add("insCodTbx");
            validatingControls.Add("empIdTbx");
            validatingControls.Add("insGrCTbx");
            validatingControls.Add("whsCodTbx");
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            {
                // Only a press on the group code link is handled; presses on other items are left
                // to bubble normally.
                if (itemEvent.ItemUID == "insGrCLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        IInspector inspector = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                        (inspector as UIUDOBean).LoadFromForm(form);
                        // Cancels the default link handling once the document has loaded from the
                        // form, so the default stays suppressed even if the lookup below fails or
                        // returns nothing.
                        SetBubbleEvent(false);
                        // Looks up the Code of the @DORBEFEN_OING row whose U_InsGrpCode equals
                        // the group code on the form.
                        var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OING", "Code", "U_InsGrpCode", inspector.U_InsGrpCode);
                        // A null or empty result opens no form, so an unknown group code makes the
                        // press do nothing.
                        if (!string.IsNullOrEmpty(code))
                        {
                            // Opens the DORBEFEN_47 master data form on the matching row, using
                            // the code as its key.
                            FormOpener.OpenMasterDataForm("DORBEFEN_47", code, ObjectTypes.UDO_OBJECT);
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, baseException: ex);
                    }
                    finally
                    {
                        // Releases the form whether the open succeeded or threw.
                        Memory.ReleaseComObject(form);
                    }
                };
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            {
                var form = itemEvent.CurrentForm;
                // Requiring ItemChanged means leaving a listed control without editing it does not
                // trigger a reload.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    // The document is built outside the try, so a failure here is not caught by
                    // this handler's error reporting.
                    IInspector QCFreeText = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                    try
                    {
                        // Freezing stops the form from repainting while every field is rewritten;
                        // unfreezing in finally keeps an error from leaving the form frozen.
                        form.Freeze(true);
                        (QCFreeText as UIUDOBean).LoadFromForm(form);
                        (QCFreeText as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown on the status bar and also registered with a message
                        // box.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, baseException: ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }

                }

            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            {
                var form = itemEvent.CurrentForm;
                var cfl = itemEvent.CFL_Event;
                // SelectedObjects is checked for null below before its rows are read.
                var dt = cfl.SelectedObjects;
                try
                {
                    if (dt != null)
                    {
                        var rows = dt.Rows;
                        if (rows.Count > 0)
                        {
                            try
                            {
                                // The choose-from-list UID selects which fields are copied; an
                                // unrecognized UID copies nothing.
                                if (cfl.ChooseFromListUID == "CFL_GroupCode")
                                {
                                    IInspector inspector = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                                    (inspector as UIUDOBean).LoadFromForm(form);
                                    // Only the first selected row (index 0) is read, even when
                                    // several rows were chosen.
                                    inspector.U_InsGrpCode = dt.GetValue("U_InsGrpCode", 0);
                                    inspector.DS_InspectorGroupName = dt.GetValue("U_InsGrpName", 0);
                                    inspector.DS_InspectorGroupRemarks = dt.GetValue("U_InsGrpRemarks", 0);
                                    // Stores the group table's Code column alongside the
                                    // user-facing group code and name.
                                    inspector.DS_InspectorGroupTableCode = dt.GetValue("Code", 0);
                                    (inspector as UIUDOBean).LoadToForm(form);
                                    // A form in add mode stays in add mode so the new record is
                                    // still added; any other mode becomes update mode so the
                                    // picked values can be saved.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                else if (cfl.ChooseFromListUID == "CFL_EmpId")
                                {
                                    IInspector inspector = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                                    (inspector as UIUDOBean).LoadFromForm(form);
                                    // The employee ID is converted with ToString before it is
                                    // assigned, while the name columns are assigned directly.
                                    inspector.U_EmployeeId = dt.GetValue("empID", 0).ToString();
                                    inspector.DS_EmployeeFirstName = dt.GetValue("firstName", 0);
                                    inspector.DS_EmployeeSecondName = dt.GetValue("middleName", 0);
                                    inspector.DS_EmployeeLastName = dt.GetValue("lastName", 0);
                                    (inspector as UIUDOBean).LoadToForm(form);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                else if (cfl.ChooseFromListUID == "CFL_WhsCode")
                                {
                                    IInspector inspector = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                                    (inspector as UIUDOBean).LoadFromForm(form);
                                    inspector.U_WhsCode = dt.GetValue("WhsCode", 0);
                                    inspector.DS_WarehouseName = dt.GetValue("WhsName", 0);
                                    (inspector as UIUDOBean).LoadToForm(form);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                            finally
                            {
                                // Rows are released in this inner finally, before the outer
                                // finally releases the data table, the event and the form.
                                Memory.ReleaseComObject(rows);
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, baseException: ex);
                }
                finally
                {
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(cfl);
                    Memory.ReleaseComObject(form);
                }

            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for events from the DORBEFEN_Inspector form type, matching the
            // EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}
