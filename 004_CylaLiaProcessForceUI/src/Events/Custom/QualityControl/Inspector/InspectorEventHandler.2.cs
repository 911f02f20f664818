/*
 * Reacts to item events on the inspector form. A link press opens the master data of the
 * inspector's group. A changed value in one of four watched edits refreshes the form. A
 * choose-from-list pick copies the chosen group, employee or warehouse values onto the record.
 * Each handler gets a new inspector object from the factory, reads the form into it with
 * LoadFromForm, changes it and writes it back with LoadToForm, so the form itself carries the
 * record between events. HandleEvent limits all of this to one form type, and the COM objects
 * taken from each event are released in finally blocks.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Services.Interfaces.UDO;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using CylaLia.ProcessForce.API.Documents.QualityControl.ItemGroup;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Handles item events for inspector records; HandleEvent below also limits handling to forms
    /// whose type is "DORBEFEN_Inspector".
    /// </summary>
    [EnableEvent("DORBEFEN_Inspector")]
    class InspectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills the list of item ids that OnValidateAfter watches; a change to an item not in this
        /// list does not trigger a refresh.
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
            // Only the inspector group link is handled here; other pressed items pass through
            // unchanged.
            if (itemEvent.ItemUID == "insGrCLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // The record is read from the form so that the group code used below is the
                    // one currently shown, even when it is not yet saved.
                    IInspector udoObject = UdoFactoryClass.CreateDocument(ObjectTypes.QualityControl_Inspector);
                    udoObject.LoadFromForm(form);
                    // Turning off the bubble stops the default link action, so only this handler
                    // decides which form opens.
                    this.SetBubbleEvent(false);
                    // Looks up the Code column of the inspector group table where the group code
                    // matches. A null or empty result means no group matched, and then no form is
                    // opened.
                    string code= CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(Constants.QueryCategories.Inspector, "@DORBEFEN_OING", "Code", "U_InsGrpCode", udoObject.U_InsGrpCode);
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_47", code, ObjectTypes.QualityControl_InspectorGroup, false);
                    }                        
                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown; because the bubble is already off, the
                    // link press then does nothing more.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                finally
                {
                    // The form taken from the event is released whether or not the lookup
                    // succeeded.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Runs only when the value really changed and the item is one of the four watched
            // edits.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IInspector udoObject = UdoFactoryClass.CreateDocument(ObjectTypes.QualityControl_Inspector);
                try
                {
                    // Freezing hides redraws while the record is written back; the finally block
                    // unfreezes the form even when loading fails.
                    form.Freeze(true);
                    // Reading the form into the object and writing it straight back refreshes
                    // every bound field from the object's state after the edit.
                    udoObject.LoadFromForm(form);
                    udoObject.LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // Shows a message built from a resource key and the exception text, then also
                    // logs the error.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form, the event and the selection table are all released by the outer finally,
            // even after a caught exception.
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            var cflDataTable = chooseFromListEvent.SelectedObjects;
            try
            {
                // When there is no selection table, or it has no rows, nothing on the form
                // changes; only the COM objects are released.
                if (cflDataTable != null)
                {
                    var rows = cflDataTable.Rows;
                    if (rows.Count > 0)
                    {
                        try
                        {
                            // Every branch reads row 0 only, so with several rows selected only
                            // the first one is applied.
                            if (chooseFromListEvent.ChooseFromListUID == "CFL_GroupCode")
                            {//InspectorGroup
                                IInspector udoObject = UdoFactoryClass.CreateDocument(ObjectTypes.QualityControl_Inspector);
                                udoObject.LoadFromForm(form);
                                IInspector insp = udoObject;
                                // The group code and the display values for group name, remarks
                                // and table code are taken from columns of the selected row.
                                insp.U_InsGrpCode = cflDataTable.GetValue("U_InsGrpCode", 0);
                                IInspector insp2 = udoObject;
                                insp2.DS_InspectorGroupName = cflDataTable.GetValue("U_InsGrpName", 0);
                                IInspector insp3 = udoObject;
                                insp3.DS_InspectorGroupRemarks = cflDataTable.GetValue("U_InsGrpRemarks", 0);
                                IInspector insp4 = udoObject;
                                insp4.DS_InspectorGroupTableCode = cflDataTable.GetValue("Code", 0);

                                // Writing the object back shows the new code and its display
                                // values on the form together.
                                udoObject.LoadToForm(form);

                                // A record being added stays in add mode and a search in find mode; an existing record is
                                // switched to update mode so the changes can be saved.
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (chooseFromListEvent.ChooseFromListUID == "CFL_EmpId")
                            {
                                IInspector udoObject = UdoFactoryClass.CreateDocument(ObjectTypes.QualityControl_Inspector);
                                udoObject.LoadFromForm(form);
                                IInspector insp = udoObject;
                                // The id column value is turned into text with ToString before it
                                // is stored; the three name columns are assigned as returned.
                                insp.U_EmployeeId = cflDataTable.GetValue("empID", 0).ToString();
                                IInspector insp2 = udoObject;
                                insp2.DS_EmployeeFirstName = cflDataTable.GetValue("firstName", 0);
                                IInspector insp3 = udoObject;
                                insp3.DS_EmployeeSecondName = cflDataTable.GetValue("middleName", 0);
                                IInspector insp4 = udoObject;
                                insp4.DS_EmployeeLastName = cflDataTable.GetValue("lastName", 0);

                                udoObject.LoadToForm(form);
                                // Same mode rule as in the group branch: add and find modes are
                                // kept, and any other mode becomes update.
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (chooseFromListEvent.ChooseFromListUID == "CFL_WhsCode")
                            {
                                IInspector udoObject = UdoFactoryClass.CreateDocument(ObjectTypes.QualityControl_Inspector);
                                udoObject.LoadFromForm(form);
                                IInspector insp = udoObject;
                                // The warehouse code and name are taken from the selected row's
                                // columns.
                                insp.U_WhsCode = cflDataTable.GetValue("WhsCode", 0);
                                IInspector insp2 = udoObject;
                                insp2.DS_WarehouseName = cflDataTable.GetValue("WhsName", 0);

                                udoObject.LoadToForm(form);
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }

                        finally
                        {
                            // This inner finally frees the rows before the outer finally frees the
                            // table, the event and the form.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure in any branch is logged here, and the form is left in whatever state
                // it had reached.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflDataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseFromListEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returning false for every other form type keeps these handlers from running on those
            // forms.
            return itemEvent.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}
