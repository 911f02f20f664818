/*
 * Handles item events on the reason NCMR form. Pressing the rsnGrCLnk link looks up the reason
 * group's table Code from the group code on the form and opens that group's master data form. When
 * either of the two fields in validatingControls changes, the form is refreshed by loading an
 * IReasonNcmr from it and writing the object back. Choosing from the "CFL_GroupCode" list copies
 * the selected group's code, name, remarks and table Code into the object and onto the form. Each
 * handler releases the COM objects it obtained in a finally block.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    class ReasonNcmrEventHandler : ApplicationItemEvent
    {
        public ReasonNcmrEventHandler()
        {
            // Lists the items whose change triggers the refresh in OnValidateAfter. The list is
            // created with capacity 1 and grows to hold both entries.
            validatingControls = new System.Collections.Generic.List<string>(1);

            validatingControls.Add("rsnCodTbx");
            validatingControls.Add("rsnGrCTbx");
        }

         public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
         {
            // Only the reason group link is handled here. Presses on other items pass through
            // unchanged.
            if (itemEvent.ItemUID == "rsnGrCLnk")
            {
                Form thisForm = itemEvent.CurrentForm;

                try
                {
                    IReasonNcmr instance = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                    instance.LoadFromForm(thisForm);
                    // The default link action is cancelled before the lookup runs, so it stays
                    // cancelled even if the query throws.
                    SetBubbleEvent(false);

                    // Translates the reason group code held on the form into the Code key of its
                    // row in @DORBEFEN_ORSG, which is what the master data form is opened by.
                    string id = QueryManager.ExecuteSimpleQuery<string>("GetReasonGroupFromCode",
                                                                        "@DORBEFEN_ORSG",
                                                                        "Code",
                                                                        "U_RsnGrpCode",
                                                                        instance.U_RsnGrpCode);


                    // An empty result means no reason group row matches the code. In that case
                    // nothing opens and no message is shown.
                    if (!string.IsNullOrEmpty(id))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_45", id, ObjectTypes.ReasonGroup, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(thisForm);
                }


            }
        }

         public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
         {
             // Events where the value did not change are skipped, so leaving a field without
             // editing it does not refresh the form.
             if (itemEvent.ItemChanged)
             {
                 if (validatingControls.Contains(itemEvent.ItemUID))
                 {
                     Form thisForm = itemEvent.CurrentForm;
                     IReasonNcmr instance = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                     try
                     {
                         thisForm.Freeze(true);

                         // Reading the form into the object and writing it straight back refreshes
                         // whatever LoadToForm derives from the edited code.
                         instance.LoadFromForm(thisForm);
                         instance.LoadToForm(thisForm);
                     }
                     catch (Exception ex)
                     {
                         StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                         ExceptionHandler.RegisterError(ex.Message, true, ex);
                     }
                     finally
                     {
                         thisForm.Freeze(false);
                         Memory.ReleaseComObject(thisForm);
                     }
                 }
             }
         }

         public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
         {
             Form thisForm = itemEvent.CurrentForm;
             ChooseFromListEvent choose = itemEvent.CFL_Event;
             DataTable dataTable = choose.SelectedObjects;

             try
             {
                 // A null or empty selection, for example when the list is closed without
                 // choosing, leaves the form untouched.
                 if (dataTable != null)
                 {

                     DataRows dataRows = dataTable.Rows;
                     if (dataRows.Count > 0)
                     {
                         try
                         {
                             switch (choose.ChooseFromListUID)
                             {
                                 case "CFL_GroupCode":
                                     {
                                         IReasonNcmr instance = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                                         instance.LoadFromForm(thisForm);
                                         // Only the first selected row is read. Any further rows
                                         // in a multi-row selection are ignored.
                                         instance.U_RsnGrpCode = (dataTable.GetValue("U_RsnGrpCode", 0));
                                         instance.DS_ReasonGroupName = (dataTable.GetValue("U_RsnGrpName", 0));
                                         instance.DS_ReasonGroupRemarks = (dataTable.GetValue("U_RsnGrpRemarks", 0));
                                         instance.DS_ReasonGroupTableCode = (dataTable.GetValue("Code", 0));

                                         instance.LoadToForm(thisForm);
                                         // Add and find modes are kept as they are; switching them to
                                         // update mode would turn a new record into an update of a
                                         // record that does not exist yet, or a search into an update.
                                         if (thisForm.Mode != BoFormMode.fm_ADD_MODE && thisForm.Mode != BoFormMode.fm_FIND_MODE)
                                         {
                                             thisForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                         }
                                     }
                                     break;
                             }
                         }
                         finally
                         {
                             // The inner finally releases the rows even when the switch throws,
                             // before the outer catch and finally run.
                             Memory.ReleaseComObject(dataRows);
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
                 // The data table, the choose-from-list event and the form are released after
                 // every call, including calls where nothing was selected.
                 Memory.ReleaseComObject(dataTable);
                 Memory.ReleaseComObject(choose);
                 Memory.ReleaseComObject(thisForm);
             }
         }


         public override bool HandleEvent(ref PItemEvent itemEvent)
         {
             // Limits these handlers to forms whose FormTypeEx is exactly "DORBEFEN_ReasonNcmr".
             return (itemEvent.FormTypeEx == "DORBEFEN_ReasonNcmr");
         }
    }
}
