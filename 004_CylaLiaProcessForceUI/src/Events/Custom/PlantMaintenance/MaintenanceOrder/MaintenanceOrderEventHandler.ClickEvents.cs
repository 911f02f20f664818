/*
 * Handles clicks on the maintenance order form: button and tab presses, row selection in its
 * matrices, and double-clicks on the attachments matrix. After an item press, edits in the virtual
 * grids are copied into the UDO, or materials, tools, checklists and route tasks are reloaded into
 * their matrices through MaintenanceOrderUITools. Then the folder is switched for the pressed
 * item. The two double-click handlers for the attachments matrix share one flag,
 * MaintenanceOrderForm.IsFileDialogDisplayed. The before handler sets it and the after handler
 * reads it and writes it back.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrder;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // The finally block releases the form's COM object even when a loader throws.
            try
            {
                // Syncing grids and reloading materials or tools happens only while the form is
                // adding or updating. The row clicks below run in every mode.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_ADD_MODE)
                {
                    switch (itemEvent.ItemUID)
                    {
                        case "CheckMtx":
                        case "RouteTasks":
                        case "RouteCheck":
                            // All three grids share one step that writes their virtual rows back
                            // into the UDO.
                            MaintenanceOrderUITools.UpdateUdoFromVirtualGrids(form);
                            break;                     
                        case "CurrMat":                            
                            MaintenanceOrderUITools.LoadRouteMaterials(form, true);
                            break;
                        case "CurrTools":                            
                            MaintenanceOrderUITools.LoadRouteTools(form, true);
                            break;                        
                    }
                }

                if (itemEvent.ItemUID == "DORBEFEN_MTR1" && itemEvent.ColUID == "RowNo")
                {
                    // itemEvent.Row counts matrix rows from 1, and the loader takes a 0-based
                    // index, so clicking row 3 loads index 2.
                    MaintenanceOrderUITools.LoadChecklist(form, itemEvent.Row-1, true);
                }
                else if (itemEvent.ItemUID == "DORBEFEN_MTR8" && itemEvent.ColUID == "RowNo")
                {
                    // What is typed into the route lines (a line's order or sequence) goes into their data source
                    // first: the loader reads the route lines from it and writes them back to the matrix.
                    ((Matrix)form.Items.Item("DORBEFEN_MTR8").Specific).FlushToDataSource();
                    MaintenanceOrderUITools.LoadRouteTasks(form, itemEvent.Row-1, true);
                    // The route checklist is reloaded after the tasks, so it no longer shows an
                    // earlier task's checklist.
                    MaintenanceOrderUITools.LoadRouteChecklist(form, -1,true);
                }
                else if (itemEvent.ItemUID == "RouteTasks" && itemEvent.ColUID == "RowNo")
                {
                    // Here the clicked row is passed unchanged and mapped to its UDO row, because
                    // the tasks matrix rows may not line up with the UDO rows.
                    var routeTaskUdoRowNum = MaintenanceOrderUITools.GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, itemEvent.Row);  
                    MaintenanceOrderUITools.LoadRouteChecklist(form, routeTaskUdoRowNum, true);
                }
                // Runs for every pressed item, after any of the branches above.
                ChangeFolder(form, itemEvent.ItemUID);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }   
        }
        

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "DORBEFEN_MTR5")
            {
                bool FileDialogIsDoubleCkicked;
                bool isBubblingEventPrevented;

                Attachments.AttachmentsMatrixOnDoubleClickBefore("DORBEFEN_MTR5", "FullPath",
    new System.Collections.Generic.List<string> { "Path", "FileName", "AttDate" }, ObjectTypes.maintenanceOrder, itemEvent, out FileDialogIsDoubleCkicked, out isBubblingEventPrevented);

                // The flag is kept on MaintenanceOrderForm so the after handler, which is a
                // separate event call, can read it.
                MaintenanceOrderForm.IsFileDialogDisplayed = FileDialogIsDoubleCkicked;
                // Setting bubble to false stops the default double-click handling of the matrix.
                if(isBubblingEventPrevented) base.SetBubbleEvent(false);
                return;              
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "DORBEFEN_MTR5")
            {
                var FileDialogIsDoubleCkicked = MaintenanceOrderForm.IsFileDialogDisplayed;
                Attachments.AttachmentsMatrixOnDoubleClickAfter("DORBEFEN_MTR5", "FullPath", ObjectTypes.maintenanceOrder, itemEvent,ref FileDialogIsDoubleCkicked);
                // The helper may change the flag through ref, so it is stored again for the next
                // double-click.
                MaintenanceOrderForm.IsFileDialogDisplayed = FileDialogIsDoubleCkicked;
                return;
            }
        }
    }
}
