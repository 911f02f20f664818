  /*
   * Handles UI events for forms of type 65051. Before load it applies an XML layout to the form.
   * After load it attaches a revision-code choose-from-list to column U_Revision of item 43.
   * Around that list, it sets the list's conditions from the OSRN item code and writes the chosen
   * code and description back into the matrix row. It also routes data-selector results of two
   * types to quality control test creation or opening. Every handler rethrows exceptions
   * unchanged.
   */
  using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using PostSharp;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
    {
    /// <summary>
    /// The type 65051 here matches the checks in HandleEvent and OnDataSelectionAfter, so a change
    /// must be made in all three places.
    /// </summary>
    [EnableEvent("65051")]
    class SerialNumberDetailsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
        {
        public SerialNumberDetailsEventHandler()
            {
            }

        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
            {
            try
                {
                // The layout is applied before the form loads, so its items already exist when
                // OnFormLoadAfter adds the revision list.
                CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
                }
            catch (Exception)
                {
                
                // A bare throw keeps the original stack trace; these catch blocks add no handling
                // of their own.
                throw;
                }
            
            }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
            {
            try
                {
                // Item 43 and column U_Revision must match the IDs that OnChooseFromListAfter
                // writes to.
                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
                }
            catch (Exception)
                {

                throw;
                }
            }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
            {
            try
                {
                var eventArgs = itemEvent.CFL_Event;
                switch (eventArgs.ChooseFromListUID)
                    {
                    case "CFL_RevisionCode":

                        var form = itemEvent.CurrentForm;
                        var dataSources = form.DataSources;
                        var dbDataSources = dataSources.DBDataSources;
                        // Only the ItemCode at offset 0 of OSRN is read, whichever matrix row
                        // opened the list.
                        var osrnDataSource = dbDataSources.Item("OSRN");
                        try
                            {
                            ItemRevisionsHelper.SetRevisionChooseFromListConditions(
                            form,
                            eventArgs.ChooseFromListUID,
                            osrnDataSource.GetValue("ItemCode", 0));
                            }
                        finally
                            {
                            // This sits in finally, so the three COM wrappers are released even if
                            // setting the conditions throws. The form itself is not released here.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(osrnDataSource, dbDataSources, dataSources);
                            }
                        break;

                    default:
                        break;
                    }


                }
            catch (Exception)
                {
                throw;
                }
            }
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
            {
            try
                {
                var eventArgs = itemEvent.CFL_Event;
                // A cancelled or empty selection has no rows, so nothing is written. Only the
                // first selected row (index 0) is used, even when several are chosen.
                if (eventArgs != null && eventArgs.SelectedObjects != null && eventArgs.SelectedObjects.Rows.Count > 0)
                    {
                    switch (eventArgs.ChooseFromListUID)
                        {
                        case "CFL_RevisionCode":

                            var form = itemEvent.CurrentForm;
                            // The chosen U_Code and U_Description go into U_Revision and
                            // U_RevisionDesc of the row that raised the event.
                            ItemRevisionsHelper.FillRevisionInMatrixRow(
                                form,
                                "43",
                                "U_Revision",
                                "U_RevisionDesc",
                                itemEvent.Row,
                                eventArgs.SelectedObjects.GetValue("U_Code", 0),
                                eventArgs.SelectedObjects.GetValue("U_Description", 0),
                                true);
                            break;

                        default:
                            break;
                        }

                    }
                }
            catch (Exception)
                {
                throw;
                }
            }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
            {
            try
                {
                // Both checks must pass: a data selector must be recorded in DataSelectorHolder,
                // and the form named by FormUID must be of type 65051.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
                    {
                    // The two type strings differ, so at most one of these two calls runs per
                    // event.
                    if (evargs.Type == "DORBEFEN_CreateQCT")
                        QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData);
                    if (evargs.Type == "DORBEFEN_OpenQCT")
                        QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
                }
            catch (Exception)
                {

                throw;
                }


            }
        public override bool HandleEvent(ref PItemEvent itemEvent)
            {
            try
                {
                // Returns true only for form type 65051, so events from every other form skip this
                // handler.
                return itemEvent.FormTypeEx == "65051";
                }
            catch(Exception)
                {
                throw;
                }
            }
        }
    }
