/*
 * Handles clicks on context-menu entries of the maintainable item form, running after the platform
 * has processed each click. OnMenuClickAfter first dispatches on the menu UID. Meter actions go to
 * PlantMaintenanceTools together with the static MeterReadingsData dictionary of
 * MaintainableItemContextMenuInitializer. Report, release and plugin-form actions build a
 * maintainable item object filled from the form's current values, and Duplicate copies the
 * document. A second, independent switch lets MatrixContextMenuManager add or delete matrix rows.
 * Every path releases the form's COM reference in a finally block, so the form must not be used
 * after the handler returns.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent(udot : "DORBEFEN_MainItem")]
    class MaintainableItemContextMenuEventHandler : ApplicationContextMenuEvent
    {

        /// <summary>
        /// Left empty, so nothing is checked or cancelled before a menu action runs.
        /// </summary>
        public  override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        /// <summary>
        /// Both switches are evaluated for every click. The second one classifies the event itself
        /// and does not depend on whether the first switch matched.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "Duplicate":
                        Duplicate(form);
                        break;
                    // These four corrections share one call. The MenuUID tells
                    // PlantMaintenanceTools which action to perform and which MeterReadingsData
                    // entry belongs to it.
                    case "CreateMeterReading"                      :
                    case "PhysicalMeterValueSettingCorrection"     :
                    case "PhysicalMeterEffectiveMeterReadingCorrection":
                    case "EffectiveMeterReadingCorrection"         :     
                        PlantMaintenanceTools.MeterReading(form,menuEvent.MenuUID, MaintainableItemContextMenuInitializer.MeterReadingsData);
                        break;
                    case "PhysicalMeterConnection":
                        // Connecting a meter is refused unless the form is in OK mode. The user
                        // gets a message and SetBubbleEvent(false) stops the event. The early
                        // return skips the matrix switch but still runs the finally block, so the
                        // form is released.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage(
                                "DORBEFEN_MaintainableItem_SaveDocumentBeforeConnectingMeter");
                            SetBubbleEvent(false);
                            return;
                        }
                        else
                        {
                            // Keys join the form's UniqueID and the menu UID with an underscore,
                            // e.g. form "F_12" gives "F_12_PhysicalMeterConnection". When no entry
                            // exists under that key, the click does nothing.
                            var key = string.Format("{0}_{1}", form.UniqueID, menuEvent.MenuUID);
                            if(MaintainableItemContextMenuInitializer.MeterReadingsData.ContainsKey(key))
                            {
                                var data = MaintainableItemContextMenuInitializer.MeterReadingsData[key];
                                // The stored row number chooses which matrix row's physical meters
                                // are shown.
                                MaintainableItemEventHandler.ShowPhysicalMetrsMiCodes(menuEvent.CurrentForm, data.RowNumber);
                            }
                        }
                        
                        break;
                    case "PhysicalMeterDisconnection":
                        PlantMaintenanceTools.PhysicalMeterDisconnection(form, menuEvent.MenuUID, MaintainableItemContextMenuInitializer.MeterReadingsData);
                        break;
                    case "EffectiveMeterReport":
                        PlantMaintenanceTools.EffectiveMeterReport( form, menuEvent.MenuUID , MaintainableItemContextMenuInitializer.MeterReadingsData);
                        break;
                    case "PhysicalMeterReport":
                        PlantMaintenanceTools.PhysicalMeterReport(form, menuEvent.MenuUID, MaintainableItemContextMenuInitializer.MeterReadingsData);
                        break;
                   
                    case "MaintenanceRegistry":
                          // Each of these cases creates a fresh maintainable item object and fills
                          // it with LoadFromForm. The reports therefore read the values currently
                          // on the form rather than a separately loaded record.
                          IMaintainableItem mnt_item = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mnt_item as UIUDOBean).LoadFromForm(form);
                        PlantMaintenanceTools.MaintenanceRegistry(mnt_item.Code, mnt_item.U_Description);
                        break;
                    case "MaintenanceOrdersReport":
                       IMaintainableItem mnt_item1 = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                       (mnt_item1 as UIUDOBean).LoadFromForm(form);
                       PlantMaintenanceTools.MaintenanceOrdersReport(mnt_item1.Code, mnt_item1.U_Description, "", "", 0);
                        
                        break;
                    case "PMSchedulesReport":
                        IMaintainableItem mnt_item2 = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mnt_item2 as UIUDOBean).LoadFromForm(form);
                        PlantMaintenanceTools.PMSchedulesReportReport(mnt_item2.Code, mnt_item2.U_Description, "", "",0);

                        break;

                    case "ReleaseMaintenanceOrders":
                        IMaintainableItem mnt_item3 = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mnt_item3 as UIUDOBean).LoadFromForm(form);
                        // Releasing orders passes the item's class and category, where the other
                        // reports pass its description.
                        PlantMaintenanceTools.ReleaseMaintenanceOrders(mnt_item3.Code, mnt_item3.U_MIClass,mnt_item3.U_MICategory);

                        break;

                    case "MaintainableItemsStructureReport":
                        IMaintainableItem mnt_item4 = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mnt_item4 as UIUDOBean).LoadFromForm(form);
                        PlantMaintenanceTools.MaintainableItemsStructureReport(mnt_item4.Code, mnt_item4.U_Description);

                        break;

                    case "MaintainableItemAE_MI360":
                        IMaintainableItem mnt_item5 = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mnt_item5 as UIUDOBean).LoadFromForm(form);

                        // The plugin form is opened only when the loaded item has a code; a null
                        // or empty code silently does nothing.
                        var mainIdem = mnt_item5.Code;

                        if (!string.IsNullOrEmpty(mainIdem))
                        {
                            // The code is handed over under the key "Code"; the graph forms below
                            // expect it under "U_MICode" instead.
                            FormOpener.OpenAppEnginePluginForm("CT_MI_MAIN"
                                 ,
                                  new Dictionary<string, string>() { { "Code", mainIdem } }
                                 );
                        }
                        break;
                    case "MaintainableItemAE_MI360WebBrowser":
                        IMaintainableItem mnt_item360WebBrowser = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mnt_item360WebBrowser as UIUDOBean).LoadFromForm(form);

                        var mainIdemWebBrowser = mnt_item360WebBrowser.Code;

                        if (!string.IsNullOrEmpty(mainIdemWebBrowser))
                        {
                            // Same as the case above, but opens the "_wb" variant of the plugin
                            // form with the same parameter.
                            FormOpener.OpenAppEnginePluginForm("CT_MI_MAIN_wb", new Dictionary<string, string>() { { "Code", mainIdemWebBrowser } }
                                 );
                        }
                        break;
                    case "MaintainableItemAE_MIGraph":
                        IMaintainableItem mnt_item_graph = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mnt_item_graph as UIUDOBean).LoadFromForm(form);

                        var mainIdem6 = mnt_item_graph.Code;

                        if (!string.IsNullOrEmpty(mainIdem6))
                        {
                            // Graph view of the item; the code is passed as "U_MICode".
                            FormOpener.OpenAppEnginePluginForm("CT_MI_Graph"
                                 ,
                                  new Dictionary<string, string>() { { "U_MICode", mainIdem6 } }
                                 );
                        }
                        break;
                    case "MaintainableItemAE_MIGraphWebBrowser":
                        IMaintainableItem mnt_item_graphWB = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mnt_item_graphWB as UIUDOBean).LoadFromForm(form);
                        var mainIdem6WB = mnt_item_graphWB.Code;

                        if (!string.IsNullOrEmpty(mainIdem6WB))
                        {
                            // Web-browser variant of the graph form, with the same "U_MICode"
                            // parameter.
                            FormOpener.OpenAppEnginePluginForm("CT_MI_Graph_wb"
                                 ,
                                  new Dictionary<string, string>() { { "U_MICode", mainIdem6WB } }
                                 );
                        }
                        break;
                }

                // Event types other than Add and Delete fall through with no action.
                switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        // AddRow receives a new, empty maintainable item document. The context
                        // menu is disposed after the row change, in both the Add and Delete cases.
                        MatrixContextMenuManager.AddRow(menuEvent,
                            UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem));
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem));
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                }
            }
            finally
            {
                // Runs on every path: normal completion, the early return and exceptions.
                // Exceptions are not caught here, so they still propagate after the release.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);

            }
        }

      
        /// <summary>
        /// Clicks form item "1". A failure is shown on the status bar and not rethrown, so callers
        /// cannot tell whether the click succeeded.
        /// </summary>
        public static void ClickOkButton(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items tmpItems;
            SAPbouiCOM.Item tmpItem;

            tmpItems = form.Items;
            tmpItem = tmpItems.Item("1");

            try
            {
                tmpItem.Click(SAPbouiCOM.BoCellClickType.ct_Regular);
            }
            catch (System.Exception ex)
            {
                // The exception text is shown as a short error message on the status bar.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Both COM references are released in reverse order of acquisition, whether or not
                // the click threw.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmpItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmpItems);
            }
        }

        /// <summary>
        /// Copies the document on the form into a duplicate. The form is frozen so the intermediate
        /// states are not redrawn.
        /// </summary>
        private void Duplicate(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                IMaintainableItem sourceDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                (sourceDocument as UIUDOBean).LoadFromForm(form,true);
                // The mode is forced to OK before the menu is activated, so the activation starts
                // from an unmodified form state.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1282").Activate();
                (sourceDocument as UIUDOBean).LoadToFormWithDuplicate(form);
                // Control access for the assigned objects is set only after the copied values are
                // on the form, based on the source document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form,sourceDocument);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen if any step throws. The
                // exception still reaches OnMenuClickAfter, which releases the form.
                form.Freeze(false);
            }

  
        }
    }
}
