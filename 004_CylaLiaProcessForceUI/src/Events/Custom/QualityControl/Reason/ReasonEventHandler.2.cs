/*
 * Handles item events on the DORBEFEN_Reason form by keeping the reason object's values and the
 * form in step. Pressing the group link cancels the default action and opens the reason group
 * record. Changing a validated control reloads the object from the form and writes it back.
 * Picking from CFL_GroupCode copies the chosen group's fields into the object and back onto the
 * form. Each handler loads a fresh IReason from the factory, and releases the COM objects it took
 * in a finally block.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;

using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{


    /// <summary>
    /// Only events whose form type is DORBEFEN_Reason reach these handlers, as HandleEvent at the
    /// end checks.
    /// </summary>
    [EnableEvent("DORBEFEN_Reason")]
    class ReasonEventHandler : ApplicationItemEvent
    {
        public ReasonEventHandler()
        {
            // The reason code and reason group code text boxes are the controls whose changes
            // trigger the reload in OnValidateAfter.
            validatingControls = new List<string>(1);
            validatingControls.Add("rsnCodTbx");
            validatingControls.Add("rsnGrCTbx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
          

            // Only the reason group link button is handled; presses on any other item keep their
            // default behaviour.
            if (itemEvent.ItemUID == "rsnGrCLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                   
                // The object is filled from the form so that its U_RsnGrpCode holds the group code
                // currently shown.
                IReason udo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                  udo.LoadFromForm(form);

                    
                    // The default link action is cancelled, so the master data form opened below
                    // is the only one that appears.
                    SetBubbleEvent(false);
                   // Looks up the Code column of @DORBEFEN_ORSG for the shown group code; an empty
                   // result, such as when no group is entered, opens nothing.
                   string code=  QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSG", "Code", "U_RsnGrpCode", udo.U_RsnGrpCode);
                    if(!string.IsNullOrEmpty(code))
                        FormOpener.OpenMasterDataForm("DORBEFEN_45", code, ObjectTypes.ReasonGroup, false);


            }
                catch (Exception e)
                {
                    // Errors are registered, and the finally block still releases the form.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                   return ;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }



        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the value really changed and the control is one of the two in
            // validatingControls; other validations cost nothing.
            if(itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen during the round trip so that intermediate writes
                    // don't repaint, and the finally block always unfreezes it.
                    form.Freeze(true);
                    

                    IReason udo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                    udo.LoadFromForm(form);
                   
                    // Writing the object straight back to the form lets it put its own derived
                    // values on the form after a key field changes.
                    udo.LoadToForm(form);
                }
                catch (Exception e)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] {e.Message});
                    ExceptionHandler.RegisterError(e.Message, true, e);
                   return ;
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
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            DataTable dataTable = cfl.SelectedObjects;
            try
            {     
                // A closed list with nothing chosen gives no rows or no table, and then nothing is
                // copied.
                if((dataTable!=null))  
               {
                    DataRows rows = dataTable.Rows;
                    if(rows.Count>0)
                    {
                        try
                        {
                        // Only the group code list is handled; selections from other lists are
                        // ignored here.
                        if (cfl.ChooseFromListUID == "CFL_GroupCode")
                        {
                            IReason udo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                            udo.LoadFromForm(form);


                            IReason r = udo;
                            // Only the first selected row, index 0, is used, even when more than
                            // one row was chosen.
                            r.U_RsnGrpCode = dataTable.GetValue("U_RsnGrpCode", 0);
                            IReason r1 = udo;
                            r1.DS_ReasonGroupName = dataTable.GetValue("U_RsnGrpName", 0);
                            IReason r2 = udo;
                            r2.DS_ReasonGroupRemarks = dataTable.GetValue("U_RsnGrpRemarks", 0);

                            IReason r3 = udo;
                            // The group's table Code is stored together with its group code, name
                            // and remarks, so all four fields on the form come from the same
                            // chosen row.
                            r3.DS_ReasonGroupTableCode = dataTable.GetValue("Code", 0);


                            udo.LoadToForm(form);

                            // Flags an existing record as changed so the new group gets saved; a
                            // form in add or find mode stays in that mode.
                            if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        }
                        finally
                        {
                            // The rows collection is released in its own finally, before the outer
                            // block releases the table, the event and the form.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
               return ;
            }
            finally
            {

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);

            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Filters events by form type, so this handler only ever sees the DORBEFEN_Reason
            // form.
            return itemEvent.FormTypeEx == "DORBEFEN_Reason";
        }
    }
}
