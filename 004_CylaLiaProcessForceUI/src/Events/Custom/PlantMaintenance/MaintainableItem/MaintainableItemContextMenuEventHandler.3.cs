/*
 * Handles context-menu clicks on the maintainable item form once the client has processed them.
 * OnMenuClickAfter picks an action by menu UID. Meter actions go to PlantMaintenanceTools along
 * with the MeterReadingsData dictionary kept by MaintainableItemContextMenuInitializer. Report and
 * plugin actions first read the on-screen values into a fresh MaintainableItem document. Duplicate
 * copies the header and five line collections into a new form of the same type in add mode. A
 * second switch then lets MatrixContextMenuManager add or delete matrix rows, and the form's COM
 * object is released in a finally block.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// Ties this handler to the "DORBEFEN_MainItem" identifier, the same one Duplicate passes to
    /// FormDispatcher to open the copy.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemContextMenuEventHandler : ApplicationContextMenuEvent
    {

        /// <summary>
        /// Left empty, so no menu click is vetoed beforehand; every action runs in
        /// OnMenuClickAfter.
        /// </summary>
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
           
        }

        /// <summary>
        /// Runs two independent switches on the same click: the first handles menu UIDs owned by
        /// this form, the second handles generic matrix add/delete rows. Only the unsaved-form
        /// check for meter connection returns early and skips the second switch.
        /// </summary>
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            // Taken once and shared by every branch; the finally block releases it whichever
            // branch runs, even if that branch throws.
            SAPbouiCOM.Form form = menuEvent.CurrentForm;


            try
            {
                string menuId = menuEvent.MenuUID;

                // A UID matching no case does nothing here and goes on to the matrix switch below.
                switch (menuId)
                {
                    case "Duplicate":
                        Duplicate(form);
                        break;
                    // All four correction and reading entries share one call; the UID is passed
                    // along so PlantMaintenanceTools can tell them apart.
                    case "CreateMeterReading":
                    case "PhysicalMeterValueSettingCorrection":
                    case "PhysicalMeterEffectiveMeterReadingCorrection":
                    case "EffectiveMeterReadingCorrection":
                        PlantMaintenanceTools.MeterReading(form, menuEvent.MenuUID, MaintainableItemContextMenuInitializer.MeterReadingsData);
                        break;
                    case "PhysicalMeterConnection":
                        // Connecting a physical meter is only allowed when the form is in OK mode,
                        // meaning it shows saved data with no pending edits. In add or update mode
                        // the user gets a message and the event is stopped.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_SaveDocumentBeforeConnectingMeter");
                            SetBubbleEvent(false);
                            // Returning here skips the matrix switch, but the finally block still
                            // releases the form.
                            return;
                        }

                        // The lookup key joins the form's unique ID and the menu UID, so a form
                        // "F_12" gives "F_12_PhysicalMeterConnection". It only finds data stored
                        // under exactly this composition. If no entry exists, the case ends
                        // silently.
                        string key = $"{form.UniqueID}_{menuEvent.MenuUID}";

                        if (MaintainableItemContextMenuInitializer.MeterReadingsData.ContainsKey(key))
                        {
                            API.Documents.PlantMaintenance.MeterReading.MeterReadingData data = MaintainableItemContextMenuInitializer.MeterReadingsData[key];
                            // The stored row number tells the dialog which matrix row the context
                            // menu was opened on.
                            MaintainableItemEventHandler.ShowPhysicalMetrsMiCodes(menuEvent.CurrentForm, data.RowNumber);
                        }

                        break;
                    case "PhysicalMeterDisconnection":
                        PlantMaintenanceTools.PhysicalMeterDisconnection(form, menuEvent.MenuUID, MaintainableItemContextMenuInitializer.MeterReadingsData);
                        break;
                    case "EffectiveMeterReport":
                        PlantMaintenanceTools.EffectiveMeterReport(form, menuEvent.MenuUID, MaintainableItemContextMenuInitializer.MeterReadingsData);
                        break;
                    case "PhysicalMeterReport":
                        PlantMaintenanceTools.PhysicalMeterReport(form, menuEvent.MenuUID, MaintainableItemContextMenuInitializer.MeterReadingsData);
                        break;
                    case "MaintenanceRegistry":
                        // Each report case builds an empty MaintainableItem through the factory
                        // and fills it from the form. The report therefore uses what is currently
                        // on screen, not necessarily what is saved.
                        IMaintainableItem miRegistry = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        miRegistry.LoadFromForm(form);
                        PlantMaintenanceTools.MaintenanceRegistry(miRegistry.Code, miRegistry.U_Description);
                        break;
                    case "MaintenanceOrdersReport":
                        IMaintainableItem miOrdersReport = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        miOrdersReport.LoadFromForm(form);
                        PlantMaintenanceTools.MaintenanceOrdersReport(miOrdersReport.Code, miOrdersReport.U_Description, "", "", 0);
                        break;
                    case "PMSchedulesReport":
                        IMaintainableItem miSchedulesReport = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        miSchedulesReport.LoadFromForm(form);
                        PlantMaintenanceTools.PMSchedulesReportReport(miSchedulesReport.Code, miSchedulesReport.U_Description, "", "", 0);
                        break;
                    case "ReleaseMaintenanceOrders":
                        IMaintainableItem miReleaseOrders = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        miReleaseOrders.LoadFromForm(form);
                        // Unlike the other reports, releasing orders passes the item's class and
                        // category instead of its description.
                        PlantMaintenanceTools.ReleaseMaintenanceOrders(miReleaseOrders.Code , miReleaseOrders.U_MIClass , miReleaseOrders.U_MICategory);
                        break;
                    case "MaintainableItemsStructureReport":
                        IMaintainableItem miStructureReport = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        miStructureReport.LoadFromForm(form);
                        PlantMaintenanceTools.MaintainableItemsStructureReport(miStructureReport.Code, miStructureReport.U_Description);
                        break;
                    case "MaintainableItemAE_MI360":
                        IMaintainableItem mi360 = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        mi360.LoadFromForm(form);
                        string miCode = mi360.Code;
                        // The plugin form opens only when the item has a code; an empty code does
                        // nothing and shows no message.
                        if (!string.IsNullOrEmpty(miCode))
                        {
                            // The MI360 plugins receive the code under the key "Code", while the
                            // graph plugins below expect "U_MICode".
                            FormOpener.OpenAppEnginePluginForm("CT_MI_MAIN", new Dictionary<string, string> { { "Code", miCode } });
                        }

                       break;
                    case "MaintainableItemAE_MI360WebBrowser":
                        IMaintainableItem mi360WB = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        mi360WB.LoadFromForm(form);
                        string miCodeWB = mi360WB.Code;
                        if (!string.IsNullOrEmpty(miCodeWB))
                        {
                            FormOpener.OpenAppEnginePluginForm("CT_MI_MAIN_wb", new Dictionary<string, string> { { "Code", miCodeWB } });
                        }
                        break;
                    case "MaintainableItemAE_MIGraph":
                        IMaintainableItem miGraph = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        miGraph.LoadFromForm(form);
                        string miCodeGraph = miGraph.Code;
                        if (!string.IsNullOrEmpty(miCodeGraph))
                        {
                            FormOpener.OpenAppEnginePluginForm("CT_MI_Graph", new Dictionary<string, string> { { "U_MICode", miCodeGraph } });
                        }
                        break;
                    case "MaintainableItemAE_MIGraphWebBrowser":
                        IMaintainableItem miGraphWB = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        miGraphWB.LoadFromForm(form);
                        string miCodeGraphWB = miGraphWB.Code;
                        if (!string.IsNullOrEmpty(miCodeGraphWB))
                        {
                            FormOpener.OpenAppEnginePluginForm("CT_MI_Graph_wb", new Dictionary<string, string> { { "U_MICode", miCodeGraphWB } });
                        }
                        break;
                }

                // Runs for every click that was not returned from above, including ones already
                // handled by the first switch. GetContextMenuEventType decides whether the click
                // is a matrix row add or delete. Each operation gets its own fresh
                // MaintainableItem document, and the context menu is disposed afterwards.
                switch(MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem));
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
                // Releasing here covers every path, including the early return and exceptions
                // thrown by any action.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clicks item "1" on the given form. Errors from the click are shown on the status bar
        /// instead of propagating. Looking up the Items collection and item "1" happens outside the
        /// try, so a failure there still propagates. Both COM objects are released in the finally
        /// block.
        /// </summary>
        public static void ClickOkButton(SAPbouiCOM.Form form)
        {
           
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item = items.Item("1");
                try
                {
                    item.Click();
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
        }

        /// <summary>
        /// Copies the current item into a new form in add mode. The source is read from the open
        /// form into mainItem, and a blank form is opened and read into targetMainItem. Header
        /// fields and the line collections are copied into targetMainItem, which is then written
        /// back to the new form, and the original form is closed.
        /// </summary>
        private void Duplicate(SAPbouiCOM.Form form)
        {
            IMaintainableItem mainItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
            mainItem.LoadFromForm(form);
            SAPbouiCOM.Form sourceForm = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            try
            {
                // Freezing stops the new form from repainting for every field written; the finally
                // block unfreezes it even if copying throws.
                sourceForm.Freeze(true);
                // Add mode is set before LoadFromForm so the target document is read from a form
                // already prepared for a new record.
                sourceForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                IMaintainableItem targetMainItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                targetMainItem.LoadFromForm(sourceForm);

                // The code is copied unchanged from the source item.
                targetMainItem.Code = mainItem.Code;
                targetMainItem.U_Description = mainItem.U_Description;
                targetMainItem.U_MIType = mainItem.U_MIType;
                targetMainItem.U_MIClass = mainItem.U_MIClass;
                targetMainItem.U_MICategory = mainItem.U_MICategory;
                // The commission date is reset to the day of duplication rather than copied.
                targetMainItem.U_CommissionDate = DateTime.Today;
                targetMainItem.U_ParentMICode = mainItem.U_ParentMICode;
                targetMainItem.U_ParentMIName = mainItem.U_ParentMIName;
                targetMainItem.U_ParentMIType = mainItem.U_ParentMIType;
                targetMainItem.U_Branch = mainItem.U_Branch;
                targetMainItem.U_Department = mainItem.U_Department;
                targetMainItem.U_DetailsFixAsset = mainItem.U_DetailsFixAsset;

                foreach (IEffectiveMeter obj in (IEnumerable<IEffectiveMeter>)mainItem.EffectiveMeters)
                {
                    targetMainItem.EffectiveMeters.SetCurrentLine((int)targetMainItem.EffectiveMeters.Count - 1);
                    targetMainItem.EffectiveMeters.U_EMType = obj.U_EMType;
                    targetMainItem.EffectiveMeters.U_TypeName = obj.U_TypeName;
                    targetMainItem.EffectiveMeters.U_MeterUnit = obj.U_MeterUnit;
                    targetMainItem.EffectiveMeters.U_Inherited = obj.U_Inherited;
                    // The copy is not linked to any physical meter: the link field is cleared and
                    // the entry type is fixed to AC regardless of the source row.
                    targetMainItem.EffectiveMeters.U_PhysicalMICode = "";
                    targetMainItem.EffectiveMeters.U_EntryType = API.Documents.PlantMaintenance.MeterReading.EntryType.AC;
                    // IsRowFilled is reached through the concrete EffectiveMeter type, so this
                    // relies on the collection object actually being of that type.
                    if ( (targetMainItem.EffectiveMeters as EffectiveMeter).IsRowFilled())
                    {
                        targetMainItem.EffectiveMeters.Add();
                    }
                }

                // Point rows keep their IDs, type, class and linked maintainable item fields
                // exactly as in the source.
                foreach (IPoint obj in (IEnumerable<IPoint>)mainItem.Points)
                {
                    targetMainItem.Points.SetCurrentLine((int)targetMainItem.Points.Count - 1);
                    targetMainItem.Points.U_PointId = obj.U_PointId;
                    targetMainItem.Points.U_PointDescription = obj.U_PointDescription;
                    targetMainItem.Points.U_PointType = obj.U_PointType;
                    targetMainItem.Points.U_PointTypeDescription = obj.U_PointTypeDescription;
                    targetMainItem.Points.U_ClassCode = obj.U_ClassCode;
                    targetMainItem.Points.U_ClassDescription = obj.U_ClassDescription;
                    targetMainItem.Points.U_MESIPCode = obj.U_MESIPCode;
                    targetMainItem.Points.U_MESIPDescription = obj.U_MESIPDescription;
                    targetMainItem.Points.U_MESIPCategory = obj.U_MESIPCategory;
                    targetMainItem.Points.U_TechnologicalSetUp = obj.U_TechnologicalSetUp;
                    targetMainItem.Points.U_LinkedMICode = obj.U_LinkedMICode;
                    targetMainItem.Points.U_LinkedMIClassCode = obj.U_LinkedMIClassCode;
                    targetMainItem.Points.U_LinkedMICategory = obj.U_LinkedMICategory;

                    if ((targetMainItem.Points as Point).IsRowFilled())
                    {
                        targetMainItem.Points.Add();
                    }
                }

                // Aspect rows carry the nominal value, unit and all min/max thresholds and their
                // work-order values unchanged.
                foreach (IAspect obj in (IEnumerable<IAspect>)mainItem.Aspects)
                {
                    targetMainItem.Aspects.SetCurrentLine((int)targetMainItem.Aspects.Count - 1);
                    targetMainItem.Aspects.U_Aspect = obj.U_Aspect;
                    targetMainItem.Aspects.U_AspectDescription = obj.U_AspectDescription;
                    targetMainItem.Aspects.U_AspectClassCode = obj.U_AspectClassCode;
                    targetMainItem.Aspects.U_AspectClassDescription = obj.U_AspectClassDescription;
                    targetMainItem.Aspects.U_MethodCode = obj.U_MethodCode;
                    targetMainItem.Aspects.U_MethodDescription = obj.U_MethodDescription;
                    targetMainItem.Aspects.U_MethodClassCode = obj.U_MethodClassCode;
                    targetMainItem.Aspects.U_MethodClassDescription = obj.U_MethodClassDescription;
                    targetMainItem.Aspects.U_NominalValue = obj.U_NominalValue;
                    targetMainItem.Aspects.U_Uom = obj.U_Uom;
                    targetMainItem.Aspects.U_MinExtreme = obj.U_MinExtreme;
                    targetMainItem.Aspects.U_MinCritical = obj.U_MinCritical;
                    targetMainItem.Aspects.U_MinPreventive = obj.U_MinPreventive;
                    targetMainItem.Aspects.U_MinStdWO = obj.U_MinStdWO;
                    targetMainItem.Aspects.U_MinPrevWO = obj.U_MinPrevWO;
                    targetMainItem.Aspects.U_MinExtremeWO = obj.U_MinExtremeWO;
                    targetMainItem.Aspects.U_MaxExtreme = obj.U_MaxExtreme;
                    targetMainItem.Aspects.U_MaxCritical = obj.U_MaxCritical;
                    targetMainItem.Aspects.U_MaxPreventive = obj.U_MaxPreventive;
                    targetMainItem.Aspects.U_MaxStdWO = obj.U_MaxStdWO;
                    targetMainItem.Aspects.U_MaxPrevWO = obj.U_MaxPrevWO;
                    targetMainItem.Aspects.U_MaxExtremeWO = obj.U_MaxExtremeWO;

                    if ((targetMainItem.Aspects as Aspect).IsRowFilled())
                    {
                        targetMainItem.Aspects.Add();
                    }
                }

                // Aspect point rows copy their own date unchanged, unlike the header commission
                // date.
                foreach (IAspectPoint obj in (IEnumerable<IAspectPoint>)mainItem.AspectPoints)
                {
                    targetMainItem.AspectPoints.SetCurrentLine((int)targetMainItem.AspectPoints.Count - 1);
                    targetMainItem.AspectPoints.U_AspectPointId = obj.U_AspectPointId;
                    targetMainItem.AspectPoints.U_Description = obj.U_Description;
                    targetMainItem.AspectPoints.U_Date = obj.U_Date;
                    targetMainItem.AspectPoints.U_Aspect = obj.U_Aspect;
                    targetMainItem.AspectPoints.U_AspectDescription = obj.U_AspectDescription;
                    targetMainItem.AspectPoints.U_MethodCode = obj.U_MethodCode;
                    targetMainItem.AspectPoints.U_NominalValue = obj.U_NominalValue;
                    targetMainItem.AspectPoints.U_Uom = obj.U_Uom;
                    targetMainItem.AspectPoints.U_MinExtreme = obj.U_MinExtreme;
                    targetMainItem.AspectPoints.U_MinCritical = obj.U_MinCritical;
                    targetMainItem.AspectPoints.U_MinPreventive = obj.U_MinPreventive;
                    targetMainItem.AspectPoints.U_MinStdWO = obj.U_MinStdWO;
                    targetMainItem.AspectPoints.U_MinPrevWO = obj.U_MinPrevWO;
                    targetMainItem.AspectPoints.U_MinExtremeWO = obj.U_MinExtremeWO;
                    targetMainItem.AspectPoints.U_MaxExtreme = obj.U_MaxExtreme;
                    targetMainItem.AspectPoints.U_MaxCritical = obj.U_MaxCritical;
                    targetMainItem.AspectPoints.U_MaxPreventive = obj.U_MaxPreventive;
                    targetMainItem.AspectPoints.U_MaxStdWO = obj.U_MaxStdWO;
                    targetMainItem.AspectPoints.U_MaxPrevWO = obj.U_MaxPrevWO;
                    targetMainItem.AspectPoints.U_MaxExtremeWO = obj.U_MaxExtremeWO;
                    targetMainItem.AspectPoints.U_PointId = obj.U_PointId;
                    targetMainItem.AspectPoints.U_PointDescription = obj.U_PointDescription;
                    targetMainItem.AspectPoints.U_PointType = obj.U_PointType;
                    targetMainItem.AspectPoints.U_PointTypeDescription = obj.U_PointTypeDescription;
                    targetMainItem.AspectPoints.U_MESRWID = obj.U_MESRWID;

                    if ((targetMainItem.AspectPoints as AspectPoint).IsRowFilled())
                    {
                        targetMainItem.AspectPoints.Add();
                    }
                }

               
                // Condition rows copy point type, aspect and condition codes with their
                // descriptions and class.
                foreach (ICondition obj in (IEnumerable<ICondition>)mainItem.Conditions)
                {
                    targetMainItem.Conditions.SetCurrentLine((int)targetMainItem.Conditions.Count - 1);
                    targetMainItem.Conditions.U_PointType = obj.U_PointType;
                    targetMainItem.Conditions.U_PointTypeDescription = obj.U_PointTypeDescription;
                    targetMainItem.Conditions.U_Aspect = obj.U_Aspect;
                    targetMainItem.Conditions.U_AspectDescription = obj.U_AspectDescription;
                    targetMainItem.Conditions.U_Condition = obj.U_Condition;
                    targetMainItem.Conditions.U_ConditionDescription = obj.U_ConditionDescription;
                    targetMainItem.Conditions.U_ConditionClass = obj.U_ConditionClass;

                    // The Condition type is fully qualified because the imported SAPbouiCOM
                    // namespace also defines a Condition type.
                    if ((targetMainItem.Conditions as API.Documents.PlantMaintenance.MaintainableItem.Condition).IsRowFilled())
                    {
                        targetMainItem.Conditions.Add();
                    }
                }
                // Writing to the form happens only after every collection is filled.
                // MaintainableItemUITools then sets which controls are editable on the new form,
                // based on the copied document.
                targetMainItem.LoadToForm(sourceForm);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(sourceForm, targetMainItem);
                // The original form is closed only once the copy is on screen. If anything above
                // throws, the original stays open.
                form.Close();
                Memory.ReleaseComObject(form);

            }
            finally
            {
                // Unfreezing in finally keeps the new form usable even if the copy failed part
                // way.
                sourceForm.Freeze(false);
            }

        }
    }

}
