/*
 * Handles right-click menu commands on the maintainable item form after the client has processed
 * them. Each click is routed by its menu UID to one of several actions: meter reading or meter
 * connection tools, reports, plugin forms, or duplicating the record into a new form. A second
 * dispatch then handles matrix row add and delete for the same click. The meter-related actions
 * share the MaintainableItemContextMenuInitializer.MeterReadingsData dictionary, keyed by form and
 * menu. Most other actions first fill a fresh document bean from the form's current values and
 * pass its code and fields to a tool method.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.BaseExtensions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.App;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using MaintainableItemDocument = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItem;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// The same form type string is passed to FormDispatcher in Duplicate, so the copy opens as
    /// another form of this kind.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The before phase is left empty, so no click is cancelled at this stage and all work
        /// happens in OnMenuClickAfter.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
         
        }

        /// <summary>
        /// Runs two independent switches on each click: the first acts on known menu UIDs, the
        /// second on matrix row add or delete. A UID that matches neither does nothing, and the
        /// form is released in every case.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The form is read once and released in the finally block, so it is released whichever
            // branch runs, if a branch throws, and also on the early return below.
            var form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {                        
                    case "Duplicate":
                        Duplicate(form);
                        break;
                    // These four meter-reading UIDs share one tool call; the UID is passed on so
                    // the tool can tell them apart and find its entry in the shared dictionary.
                    case "CreateMeterReading":
                    case "PhysicalMeterValueSettingCorrection":
                    case "PhysicalMeterEffectiveMeterReadingCorrection":
                    case "EffectiveMeterReadingCorrection":                            
                        PlantMaintenanceTools.MeterReading(form, menuEvent.MenuUID, MaintainableItemContextMenuInitializer.MeterReadingsData);
                        break;
                    case "PhysicalMeterConnection":
                        
                        // Connecting a meter requires the form to be in OK mode; in any other mode
                        // (add, update or find) a message is shown, bubbling is turned off and the
                        // method returns, after which the finally block still releases the form.
                        if (form.Mode != BoFormMode.fm_OK_MODE)
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_SaveDocumentBeforeConnectingMeter");
                            SetBubbleEvent(false);
                            return;
                        }
                        // Builds the lookup key from the form's unique id and the menu UID; for
                        // example, form "F_12" and this menu give "F_12_PhysicalMeterConnection".
                        var key = string.Format(@"{0}_{1}", form.UniqueID, menuEvent.MenuUID);
                        // When the dictionary has no entry for this key, nothing happens for this
                        // menu.
                        if (MaintainableItemContextMenuInitializer.MeterReadingsData.ContainsKey(key))
                        {
                            var MeterReadingData = MaintainableItemContextMenuInitializer.MeterReadingsData[key];
                            // The stored row number tells the event handler which meter row to
                            // show codes for.
                            MaintainableItemEventHandler.ShowPhysicalMetrsMiCodes(menuEvent.CurrentForm, MeterReadingData.RowNumber);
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
                        // Creates an empty document bean through the factory and fills it from the
                        // values on the form, so the report receives the code and description
                        // currently shown.
                        IMaintainableItem MaintainableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
                        ((UIUDOBean)MaintainableItemBean).LoadFromForm(form);
                        PlantMaintenanceTools.MaintenanceRegistry(MaintainableItemBean.Code, MaintainableItemBean.U_Description);
                        break;
                     case "MaintenanceOrdersReport":
                        IMaintainableItem MaintainableItemBeanRM = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
                        ((UIUDOBean)MaintainableItemBeanRM).LoadFromForm(form);
                        PlantMaintenanceTools.MaintenanceOrdersReport(MaintainableItemBeanRM.Code, MaintainableItemBeanRM.U_Description);
                        break;
                     case "PMSchedulesReport":
                         IMaintainableItem MaintainableItemBeanRP = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
                         ((UIUDOBean)MaintainableItemBeanRP).LoadFromForm(form);
                        PlantMaintenanceTools.PMSchedulesReportReport(MaintainableItemBeanRP.Code, MaintainableItemBeanRP.U_Description);
                        break;
                    case "ReleaseMaintenanceOrders":
                        IMaintainableItem MaintainableItemBeanRO = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
                        ((UIUDOBean)MaintainableItemBeanRO).LoadFromForm(form);
                        // Unlike the report branches, the order release receives the item's class
                        // and category rather than its description.
                        PlantMaintenanceTools.ReleaseMaintenanceOrders(MaintainableItemBeanRO.Code, MaintainableItemBeanRO.U_MIClass, MaintainableItemBeanRO.U_MICategory);
                        break;
                    case "MaintainableItemsStructureReport":
                        IMaintainableItem MaintainableItemBeanMSR = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
                        ((UIUDOBean)MaintainableItemBeanMSR).LoadFromForm(form);
                        PlantMaintenanceTools.MaintainableItemsStructureReport(MaintainableItemBeanMSR.Code, MaintainableItemBeanMSR.U_Description);
                        break;
                    // The next four branches open plugin forms with the item's code; they differ
                    // only in the plugin form id and in the parameter name used.
                    case "MaintainableItemAE_MI360":
                        IMaintainableItem _mi360 = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
                        ((UIUDOBean)_mi360).LoadFromForm(form);
                        string mi360Code = _mi360.Code;                            
                        // When the form holds no Code, no plugin form is opened.
                        if (!string.IsNullOrEmpty(mi360Code))
                        {                               
                            var dictionary = new Dictionary<string, string>();
                            // These plugin forms take the code under the key "Code", while the
                            // graph forms below use "U_MICode".
                            dictionary.Add("Code", mi360Code);
                            FormOpener.OpenAppEnginePluginForm("CT_MI_MAIN", dictionary);
                        }                           
                        break;
                    case "MaintainableItemAE_MI360WebBrowser":
                        IMaintainableItem _mi360wb = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
                        ((UIUDOBean)_mi360wb).LoadFromForm(form);
                        string mi360Codewb = _mi360wb.Code;
                        if (!string.IsNullOrEmpty(mi360Codewb))
                        {
                            var dictionary = new Dictionary<string, string>();
                            dictionary.Add("Code", mi360Codewb);
                            // The web browser variant differs from the branch above only in the
                            // plugin form id.
                            FormOpener.OpenAppEnginePluginForm("CT_MI_MAIN_wb", dictionary);
                        }
                        break;
                    case "MaintainableItemAE_MIGraph":
                        IMaintainableItem _mi360graph = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
                        ((UIUDOBean)_mi360graph).LoadFromForm(form);
                        string mi360Codegraph = _mi360graph.Code;                            
                        if (!string.IsNullOrEmpty(mi360Codegraph))
                        {
                            var dictionary = new Dictionary<string, string>();
                            // The graph forms receive the code under "U_MICode" instead of "Code".
                            dictionary.Add("U_MICode", mi360Codegraph);
                            FormOpener.OpenAppEnginePluginForm("CT_MI_Graph", dictionary);
                        }
                        break;
                    case "MaintainableItemAE_MIGraphWebBrowser":
                        IMaintainableItem _mi360graphwb = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
                        ((UIUDOBean)_mi360graphwb).LoadFromForm(form);
                        string mi360Codegraphwb = _mi360graphwb.Code;                            
                        if (!string.IsNullOrEmpty(mi360Codegraphwb))
                        {
                            var dictionary = new Dictionary<string, string>();
                            dictionary.Add("U_MICode", mi360Codegraphwb);
                            FormOpener.OpenAppEnginePluginForm("CT_MI_Graph_wb", dictionary);
                        }
                        break;
                }
                // This second switch runs after the first one on every click, including clicks
                // that the first switch already handled.
                switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        // A fresh empty document bean is passed so the manager has a bean of this
                        // document type to work with; the context menu is disposed only after the
                        // row has been added.
                        MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.Main));
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        // Same pattern as the add case: delete the row through a fresh bean, then
                        // dispose the context menu.
                        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.Main));
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                }
            }
            finally
            {

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Clicks the form item with id "1", which is the standard OK or Add button on client
        /// forms.
        /// </summary>
        public static void ClickOkButton(Form form)
        {
            var formItems = form.Items;
            var item = formItems.Item("1");
            try
            {
                // Clicking the button triggers the form's own save or update processing, and any
                // error it raises is caught below.
                item.Click();
            }
            catch (Exception ex)
            {
                // An exception is shown as a short error on the status bar instead of being passed
                // to the caller.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

            }
            finally
            {
                // The item is released before the item collection it was read from, and both are
                // released even when the click fails.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItems);
            }
        }
        /// <summary>
        /// Copies the current record into a new form of the same type in add mode, copying header
        /// fields and every row of the child collections. The source form is then closed, and the
        /// user continues on the copy.
        /// </summary>
        private void Duplicate(Form form)
        {
            IMaintainableItem mi = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
            ((UIUDOBean)mi).LoadFromForm(form);
            // The copy is opened as a new instance of the same form type.
            var duplicatedForm = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            try
            {
                // Freezing the new form stops it redrawing while many fields and rows are written;
                // the finally block unfreezes it.
                duplicatedForm.Freeze(true);
                // Add mode is set before the bean is read from the new form, so the values read
                // are those of a new record.
                duplicatedForm.Mode = BoFormMode.fm_ADD_MODE;

                // After this read, the header fields below are overwritten from the source bean.
                // Code is copied unchanged, so the copy starts with the source's Code, and the
                // commission date is set to today rather than copied.
                IMaintainableItem dupliMI = UdoFactoryClass.CreateDocument("", ObjectTypes.Main);
                ((UIUDOBean)dupliMI).LoadFromForm(duplicatedForm); // to load current document number and other refilled values


                (dupliMI as MaintainableItemDocument).Code = mi.Code;
                (dupliMI as MaintainableItemDocument).U_Description = mi.U_Description;
                (dupliMI as MaintainableItemDocument).U_MIType = mi.U_MIType;
                (dupliMI as MaintainableItemDocument).U_MIClass = mi.U_MIClass;
                (dupliMI as MaintainableItemDocument).U_MICategory = mi.U_MICategory;
                (dupliMI as MaintainableItemDocument).U_CommissionDate = DateTime.Today;
                (dupliMI as MaintainableItemDocument).U_ParentMICode = mi.U_ParentMICode;
                (dupliMI as MaintainableItemDocument).U_ParentMIName = mi.U_ParentMIName;
                (dupliMI as MaintainableItemDocument).U_ParentMIType = mi.U_ParentMIType;
                (dupliMI as MaintainableItemDocument).U_Branch = mi.U_Branch;
                (dupliMI as MaintainableItemDocument).U_Department = mi.U_Department;
                (dupliMI as MaintainableItemDocument).U_DetailsFixAsset = mi.U_DetailsFixAsset;
                // Each child collection is copied with the same pattern: move to the last line,
                // write the source row's fields, then add a new line if the written one counts as
                // filled.
                foreach (var em in mi.EffectiveMeters)
                {
                    var emBean = dupliMI.EffectiveMeters as EffectiveMeter;
                    // Writing to line Count - 1 fills the last line, and the Add call below
                    // appends the line the next source row is written to.
                    emBean.SetCurrentLine(emBean.Count - 1);
                    emBean.U_EMType = em.U_EMType;
                    emBean.U_TypeName = em.U_TypeName;
                    emBean.U_MeterUnit = em.U_MeterUnit;
                    emBean.U_Inherited = em.U_Inherited;
                    // The physical meter code is cleared and the entry type set to the editing
                    // flag rather than copied, so the copied effective meters carry no physical
                    // meter link.
                    emBean.U_PhysicalMICode = @"";
                    emBean.U_EntryType = EntryType.EditingFlag;
                    // A new line is added only when the written row is filled; an unfilled row is
                    // left where it is, and the next source row overwrites it.
                    if (emBean.IsRowFilled())
                    {
                        (dupliMI.EffectiveMeters as IUDOChildBean).Add();
                    }
                }
                // Points are copied field by field, including their class, the MESIP fields and
                // the linked item fields.
                foreach (var p in mi.Points)
                {
                    var pBean = dupliMI.Points as API.Documents.PlantMaintenance.MaintainableItem.Point;
                    pBean.SetCurrentLine(pBean.Count - 1);
                    pBean.U_PointId = p.U_PointId;
                    pBean.U_PointDescription = p.U_PointDescription;
                    pBean.U_PointType = p.U_PointType;
                    pBean.U_PointTypeDescription = p.U_PointTypeDescription;
                    pBean.U_ClassCode = p.U_ClassCode;
                    pBean.U_ClassDescription = p.U_ClassDescription;
                    pBean.U_MESIPCode = p.U_MESIPCode;
                    pBean.U_MESIPDescription = p.U_MESIPDescription;
                    pBean.U_MESIPCategory = p.U_MESIPCategory;
                    pBean.U_TechnologicalSetUp = p.U_TechnologicalSetUp;
                    pBean.U_LinkedMICode = p.U_LinkedMICode;
                    pBean.U_LinkedMIClassCode = p.U_LinkedMIClassCode;
                    pBean.U_LinkedMICategory = p.U_LinkedMICategory;
                    if (pBean.IsRowFilled())
                    {
                        (dupliMI.Points as IUDOChildBean).Add();
                    }
                }
                // Aspects are copied with their method data, nominal value and unit, and every min
                // and max threshold pair.
                foreach (var a in mi.Aspects)
                {
                    var aBean = dupliMI.Aspects as API.Documents.PlantMaintenance.MaintainableItem.Aspect;
                    aBean.SetCurrentLine(aBean.Count - 1);
                    aBean.U_Aspect = a.U_Aspect;
                    aBean.U_AspectDescription = a.U_AspectDescription;
                    aBean.U_AspectClassCode = a.U_AspectClassCode;
                    aBean.U_AspectClassDescription = a.U_AspectClassDescription;
                    aBean.U_MethodCode = a.U_MethodCode;
                    aBean.U_MethodDescription = a.U_MethodDescription;
                    aBean.U_MethodClassCode = a.U_MethodClassCode;
                    aBean.U_MethodClassDescription = a.U_MethodClassDescription;
                    aBean.U_NominalValue = a.U_NominalValue;
                    aBean.U_Uom = a.U_Uom;
                    aBean.U_MinExtreme = a.U_MinExtreme;
                    aBean.U_MinCritical = a.U_MinCritical;
                    aBean.U_MinPreventive = a.U_MinPreventive;
                    aBean.U_MinStdWO = a.U_MinStdWO;
                    aBean.U_MinPrevWO = a.U_MinPrevWO;
                    aBean.U_MinExtremeWO = a.U_MinExtremeWO;
                    aBean.U_MaxExtreme = a.U_MaxExtreme;
                    aBean.U_MaxCritical = a.U_MaxCritical;
                    aBean.U_MaxPreventive = a.U_MaxPreventive;
                    aBean.U_MaxStdWO = a.U_MaxStdWO;
                    aBean.U_MaxPrevWO = a.U_MaxPrevWO;
                    aBean.U_MaxExtremeWO = a.U_MaxExtremeWO;
                    if (aBean.IsRowFilled())
                    {
                        (dupliMI.Aspects as IUDOChildBean).Add();
                    }
                }
                // Aspect points follow the same pattern, but the current line is set through the
                // IUDOChildBean interface instead of the concrete bean type.
                foreach (var ap in mi.AspectPoints)
                {
                    var apBean = dupliMI.AspectPoints as API.Documents.PlantMaintenance.MaintainableItem.AspectPoint;
                    (dupliMI.AspectPoints as IUDOChildBean).SetCurrentLine(apBean.Count - 1);
                    apBean.U_AspectPointId = ap.U_AspectPointId;
                    apBean.U_Description = ap.U_Description;
                    apBean.U_Date = ap.U_Date;
                    apBean.U_Aspect = ap.U_Aspect;
                    apBean.U_AspectDescription = ap.U_AspectDescription;
                    apBean.U_MethodCode = ap.U_MethodCode;
                    apBean.U_NominalValue = ap.U_NominalValue;
                    apBean.U_Uom = ap.U_Uom;
                    apBean.U_MinExtreme = ap.U_MinExtreme;
                    apBean.U_MinCritical = ap.U_MinCritical;
                    apBean.U_MinPreventive = ap.U_MinPreventive;
                    apBean.U_MinStdWO = ap.U_MinStdWO;
                    apBean.U_MinPrevWO = ap.U_MinPrevWO;
                    apBean.U_MinExtremeWO = ap.U_MinExtremeWO;
                    apBean.U_MaxExtreme = ap.U_MaxExtreme;
                    apBean.U_MaxCritical = ap.U_MaxCritical;
                    apBean.U_MaxPreventive = ap.U_MaxPreventive;
                    apBean.U_MaxStdWO = ap.U_MaxStdWO;
                    apBean.U_MaxPrevWO = ap.U_MaxPrevWO;
                    apBean.U_MaxExtremeWO = ap.U_MaxExtremeWO;
                    apBean.U_PointId = ap.U_PointId;
                    apBean.U_PointDescription = ap.U_PointDescription;
                    apBean.U_PointType = ap.U_PointType;
                    apBean.U_PointTypeDescription = ap.U_PointTypeDescription;
                    apBean.U_MESRWID = ap.U_MESRWID;

                    if (apBean.IsRowFilled())
                    {
                        (dupliMI.AspectPoints as IUDOChildBean).Add();
                    }
                }
                // Conditions are the last child collection copied, keyed by point type, aspect and
                // condition.
                foreach (var c in mi.Conditions)
                {
                    var cBean = dupliMI.Conditions as API.Documents.PlantMaintenance.MaintainableItem.Condition;

                    cBean.SetCurrentLine(cBean.Count - 1);
                    cBean.U_PointType = c.U_PointType;
                    cBean.U_PointTypeDescription = c.U_PointTypeDescription;
                    cBean.U_Aspect = c.U_Aspect;
                    cBean.U_AspectDescription = c.U_AspectDescription;
                    cBean.U_Condition = c.U_Condition;
                    cBean.U_ConditionDescription = c.U_ConditionDescription;
                    cBean.U_ConditionClass = c.U_ConditionClass;

                    if (cBean.IsRowFilled())
                    {
                        (dupliMI.Conditions as IUDOChildBean).Add();
                    }
                }
                (dupliMI as UIUDOBean).LoadToForm(duplicatedForm);
                // Runs after the bean has been written back into the new form, so the access rules
                // are set from the copied values.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(duplicatedForm, dupliMI);
                // The source form is closed and released once the copy is shown, leaving only the
                // new form open.
                form.Close();
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
            finally
            {
                // Unfreezing in finally keeps the new form from staying frozen if any copy step
                // throws.
                duplicatedForm.Freeze(false);
            }
        }
    }
}
