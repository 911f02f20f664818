/*
 * Copies the record a user picked in a data selector back into the maintainable item form that
 * opened the selector. When a selection completes, the handler checks that the target form is of
 * the bound type, freezes it, and branches on the selector type held in inherited state. Most
 * branches read the whole form into a maintainable item document, move a line cursor to the
 * inherited row number, overwrite a few header or line fields from the first selected record,
 * write the document back to the form, and switch a form in OK mode to update mode. Once the type
 * check passes, the finally block unfreezes the form, clears the selector type and row, disposes
 * the selector objects and releases the form on every outcome.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// Binds this handler to the form type DORBEFEN_MainItem. The TypeEx check in the method guards
    /// against events raised for other forms.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    [LogTrace]
    internal class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a selection is made. Each value in data maps column names to values for one
        /// chosen record. Every branch reads only data[data.Keys[0]], which is the entry with the
        /// smallest key because SortedList keeps its keys in ascending order, so any further
        /// selected records are ignored. DataSelectorType and DataSelectorRowNo are not declared
        /// here; they are inherited members that pick the branch and the target matrix line.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // When no selector form is recorded, the handler returns at once. The selector type,
            // the row number and the selector objects are then left unchanged, because the try
            // block and its finally block are never reached.
            if (string.IsNullOrEmpty(DataSelectorHolder.FormUid)) return;
            // This first fetch of the form is made only to read TypeEx, and the reference is
            // released straight away. A second reference is fetched below and kept until the
            // finally block releases it.
            Form typeForm = ConnectionHolder.Application.Forms.Item(FormUid);
            string typeEx = typeForm.TypeEx;
            // The type string has already been copied out, so releasing the COM object here does
            // not affect the comparison that follows.
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(typeForm);
            // Events for a form of any other type fall through and do nothing. As with the early
            // return, no selector state is cleared on this path.
            if (typeEx == "DORBEFEN_MainItem")
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    // Freezing keeps the form from redrawing while LoadToForm rewrites its fields.
                    // The form is unfrozen in the finally block, so an exception in any branch
                    // still leaves it unfrozen.
                    form.Freeze(true);

                    // This guard has no braces and covers the whole switch, so an empty selection
                    // skips every branch. The branches below that test only the Code value depend
                    // on it to keep data.Keys[0] from throwing ArgumentOutOfRangeException on an
                    // empty list. A selector type that matches no case also does nothing, but the
                    // finally block still runs.
                    if (data.Count > 0)
                    switch (DataSelectorType)
                    {
                        // Choosing a parent writes header fields only, so no line cursor is moved
                        // in this branch. Besides repeating the list count test, the condition
                        // skips a chosen record that has no columns.
                        case "CFLParentMICodes":

                            // The variable is declared once, in the first case. The later cases
                            // assign the same variable because all sections of a switch statement
                            // share one scope.
                            IMaintainableItem mainItem;

                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                // The document is created empty and then filled from the form's
                                // current values before any field is changed. The fields set below
                                // are therefore changed on top of what the form already shows, not
                                // on a blank document.
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                // The casts are direct. A column value of another type throws
                                // InvalidCastException, and a missing column name throws
                                // KeyNotFoundException. Either one ends in the catch block, and
                                // the form is not written back.
                                mainItem.U_ParentMICode = (string)(data[data.Keys[0]])["Code"];
                                mainItem.U_ParentMIName = (string)(data[data.Keys[0]])["U_Description"];

                                // The two-letter type code of the chosen record picks the parent
                                // type: LN gives Line, SM gives SubMI, PN gives Plant and AT gives
                                // Station.
                                switch ((string)(data[data.Keys[0]])["U_MIType"])
                                {
                                    case "LN":
                                        // Enum.Parse on the member's own name resolves back to
                                        // that same member, so this stores
                                        // MaintainableItemType.Line.
                                        mainItem.U_ParentMIType = (CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType)Enum.Parse(typeof(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType),
                                                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType.Line.ToString());
                                        break;

                                    case "SM":
                                        // Parsing SubMI.ToString() yields
                                        // MaintainableItemType.SubMI.
                                        mainItem.U_ParentMIType = (CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType)Enum.Parse(typeof(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType),
                                                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType.SubMI.ToString());
                                        break;

                                    case "PN":
                                        // Parsing Plant.ToString() yields
                                        // MaintainableItemType.Plant.
                                        mainItem.U_ParentMIType = (CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType)Enum.Parse(typeof(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType),
                                                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType.Plant.ToString());
                                        break;

                                    case "AT":
                                        // Parsing Station.ToString() yields
                                        // MaintainableItemType.Station.
                                        mainItem.U_ParentMIType = (CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType)Enum.Parse(typeof(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType),
                                                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType.Station.ToString());
                                        break;

                                    // Any other code falls back to Line, the same value that LN
                                    // gives. A null U_MIType also lands here, because a switch on
                                    // a null string matches no case label.
                                    default:
                                        mainItem.U_ParentMIType = (CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType)Enum.Parse(typeof(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType),
                                                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType.Line.ToString());
                                        break;
                                }

                                // Branch and department are taken from the chosen parent along
                                // with its code, name and type. A null column value casts to a
                                // null string without error.
                                mainItem.U_Branch = (string)(data[data.Keys[0]])["U_Branch"];
                                mainItem.U_Department = (string)(data[data.Keys[0]])["U_Department"];

                                (mainItem as UIUDOBean).LoadToForm(form);

                                // Only OK mode is moved to update mode, which marks the loaded
                                // record as changed. A form in add mode or any other mode keeps
                                // its mode. Every branch that writes back to the form repeats this
                                // step.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Unlike the other branches, this one does not build a document. It passes
                        // the form, the selector type, the chosen meter code and an entry type to
                        // PlantMaintenanceTools, together with meter readings data held by
                        // MaintainableItemContextMenuInitializer.
                        case "PhysicalMeterConnection":
                            // A DataSelectorRowNo of -1, the value the finally block resets it to,
                            // means no target line is recorded, and the branch then does nothing.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                            {
                                var mmCode = (string)(data[data.Keys[0]])["Code"];
                                // The text in the record's U_EntryType column is converted to an
                                // EntryType value.
                                var MMEntryType = EntryTypeConverter.Convert((string)(data[data.Keys[0]])["U_EntryType"]);
                                // A Return entry type is passed on as Issue, and every other entry
                                // type is passed unchanged. For example, a meter whose U_EntryType
                                // converts to Return is connected as Issue.
                                PlantMaintenanceTools.PhysicalMeterConnection(form, DataSelectorType, mmCode, MMEntryType == EntryType.Return ? EntryType.Issue : MMEntryType, MaintainableItemContextMenuInitializer.MeterReadingsData);
                            }
                            break;

                        // Copies the aspect point id and its description onto the effective meter
                        // line at the selected row.
                        case "CFLEmAspPoints":
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                // SetCurrentLine positions the EffectiveMeters collection on the
                                // matrix row being edited. Without this call, the two assignments
                                // below would go to whichever line the collection was positioned
                                // on after LoadFromForm.
                                mainItem.EffectiveMeters.SetCurrentLine(DataSelectorRowNo);

                                mainItem.EffectiveMeters.U_AspectPointId = (string)(data[data.Keys[0]])["U_AspectPointId"];
                                mainItem.EffectiveMeters.U_AspectPointDescription = (string)(data[data.Keys[0]])["U_Description"];

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // This branch and the Code-driven branches after it check only that the
                        // chosen Code is non-empty, and a null or empty Code leaves the form
                        // untouched. Their read of data.Keys[0] is covered by the outer count
                        // check.
                        case "CFLPointLinkedMICodes":
                            var cflPointLinkedMICodes = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflPointLinkedMICodes))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                // The Points line at the selected row receives the linked item
                                // code, its class code from U_MIClass, and its category from
                                // U_MICategory.
                                mainItem.Points.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Points.U_LinkedMICode = cflPointLinkedMICodes;
                                mainItem.Points.U_LinkedMIClassCode = (string)(data[data.Keys[0]])["U_MIClass"];
                                mainItem.Points.U_LinkedMICategory = (string)(data[data.Keys[0]])["U_MICategory"];

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Follows the same pattern as the branch before it. The chosen Code, its
                        // description and its category go into the MESIP fields of the Points
                        // line.
                        case "CFLPointMESIPCodes":
                            var cflPointMESIPCode = (string)(data[data.Keys[0]])["Code"];

                            if (!string.IsNullOrEmpty(cflPointMESIPCode))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                // Moves the Points cursor to the inherited row, so the three MESIP
                                // fields are written to that line only.
                                mainItem.Points.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Points.U_MESIPCode = cflPointMESIPCode;
                                mainItem.Points.U_MESIPDescription = (string)(data[data.Keys[0]])["U_Description"];
                                mainItem.Points.U_MESIPCategory = (string)(data[data.Keys[0]])["U_Category"];

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Only the chosen Code is stored here, in U_MESRWID of the aspect point
                        // line. No other column of the record is read.
                        case "CFLAspPointsMESIPCodes":
                            var cflMESRWID = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflMESRWID))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_MESRWID = cflMESRWID;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Choosing a point type also copies the type's class code and class
                        // description. The description is read from a column named
                        // ClassDescription, which has no U_ prefix.
                        case "CFLPointTypes":
                            var cflPointTypes = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflPointTypes))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.Points.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Points.U_PointType = cflPointTypes;
                                mainItem.Points.U_PointTypeDescription = (string)(data[data.Keys[0]])["U_Description"];
                                mainItem.Points.U_ClassCode = (string)(data[data.Keys[0]])["U_ClassCode"];
                                mainItem.Points.U_ClassDescription = (string)(data[data.Keys[0]])["ClassDescription"];

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Choosing an aspect fills five fields on the Aspects line at the selected
                        // row: code, description, class code, class description, and the unit of
                        // measure taken from the U_MeterUnit column.
                        case "CFLInspectionAspects":
                            var cflaspect = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflaspect))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.Aspects.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Aspects.U_Aspect = cflaspect;
                                mainItem.Aspects.U_AspectDescription = (string)(data[data.Keys[0]])["U_Description"];
                                mainItem.Aspects.U_AspectClassCode = (string)(data[data.Keys[0]])["U_ClassCode"];
                                mainItem.Aspects.U_AspectClassDescription = (string)(data[data.Keys[0]])["ClassDescription"];
                                mainItem.Aspects.U_Uom = (string)(data[data.Keys[0]])["U_MeterUnit"];

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Fills the method fields of the Aspects line. The Aspects line holds
                        // separate method fields alongside its aspect fields.
                        case "CFLAspectsMethods":

                            var cflCode = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflCode))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.Aspects.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Aspects.U_MethodCode = cflCode;
                                mainItem.Aspects.U_MethodDescription = (string)(data[data.Keys[0]])["U_Description"];
                                mainItem.Aspects.U_MethodClassCode = (string)(data[data.Keys[0]])["U_ClassCode"];
                                mainItem.Aspects.U_MethodClassDescription = (string)(data[data.Keys[0]])["ClassDescription"];

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // On the aspect point line, only the method code and its class code are
                        // set. Any method description already on that line is left as it was.
                        case "CFLAspPointsMethods":
                            var cflMethodCode = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflMethodCode))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_MethodCode = cflMethodCode;
                                mainItem.AspectPoints.U_MethodClassCode = (string)(data[data.Keys[0]])["U_ClassCode"];

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // This branch and the five that follow each store just the chosen Code
                        // into one work order field of the Aspects line. The six fields cover the
                        // minimum and maximum of the standard, preventive and extreme levels.
                        case "CFLAspectMinStdMO":
                            var cflMinStdWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflMinStdWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.Aspects.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Aspects.U_MinStdWO = cflMinStdWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The chosen Code goes into the maximum standard work order field of the
                        // Aspects line.
                        case "CFLAspectMaxStdMO":
                            var cflMaxStdWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflMaxStdWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.Aspects.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Aspects.U_MaxStdWO = cflMaxStdWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The chosen Code goes into the minimum preventive work order field of the
                        // Aspects line.
                        case "CFLAspectMinPMO":
                            var cflMinPrevWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflMinPrevWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.Aspects.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Aspects.U_MinPrevWO = cflMinPrevWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The chosen Code goes into the maximum preventive work order field of the
                        // Aspects line.
                        case "CFLAspectMaxPMO":
                            var cflMaxPrevWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflMaxPrevWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.Aspects.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Aspects.U_MaxPrevWO = cflMaxPrevWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The chosen Code goes into the minimum extreme work order field of the
                        // Aspects line.
                        case "CFLAspectMinExMO":
                            var cflMinExtremeWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflMinExtremeWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.Aspects.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Aspects.U_MinExtremeWO = cflMinExtremeWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The chosen Code goes into the maximum extreme work order field of the
                        // Aspects line.
                        case "CFLAspectMaxExMO":
                            var cflMaxExtremeWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflMaxExtremeWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.Aspects.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Aspects.U_MaxExtremeWO = cflMaxExtremeWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Copies a whole aspect definition onto the aspect point line at the row.
                        // This covers the aspect and method, the nominal value and unit, the
                        // minimum and maximum extreme, critical and preventive thresholds, and the
                        // six matching work order codes.
                        case "CFLAspPointsAspects":
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_Aspect = (string)(data[data.Keys[0]])["U_Aspect"];
                                mainItem.AspectPoints.U_AspectDescription = (string)(data[data.Keys[0]])["U_AspectDescription"];
                                mainItem.AspectPoints.U_MethodCode = (string)(data[data.Keys[0]])["U_MethodCode"];
                                // The (double) casts unbox the values. Each of these columns must
                                // therefore hold a boxed double: a boxed int or decimal throws
                                // InvalidCastException, and a null throws NullReferenceException.
                                mainItem.AspectPoints.U_NominalValue = (double)(data[data.Keys[0]])["U_NominalValue"];
                                mainItem.AspectPoints.U_Uom = (string)(data[data.Keys[0]])["U_Uom"];

                                // The three minimum thresholds are copied as they stand, and the
                                // code does not check their order against each other or against
                                // the nominal value.
                                mainItem.AspectPoints.U_MinExtreme = (double)(data[data.Keys[0]])["U_MinExtreme"];
                                mainItem.AspectPoints.U_MinCritical = (double)(data[data.Keys[0]])["U_MinCritical"];
                                mainItem.AspectPoints.U_MinPreventive = (double)(data[data.Keys[0]])["U_MinPreventive"];

                                mainItem.AspectPoints.U_MinStdWO = (string)(data[data.Keys[0]])["U_MinStdWO"];
                                mainItem.AspectPoints.U_MinPrevWO = (string)(data[data.Keys[0]])["U_MinPrevWO"];
                                mainItem.AspectPoints.U_MinExtremeWO = (string)(data[data.Keys[0]])["U_MinExtremeWO"];

                                // The maximum thresholds are copied the same way as the minimum
                                // ones, with no range check.
                                mainItem.AspectPoints.U_MaxExtreme = (double)(data[data.Keys[0]])["U_MaxExtreme"];
                                mainItem.AspectPoints.U_MaxCritical = (double)(data[data.Keys[0]])["U_MaxCritical"];
                                mainItem.AspectPoints.U_MaxPreventive = (double)(data[data.Keys[0]])["U_MaxPreventive"];

                                mainItem.AspectPoints.U_MaxStdWO = (string)(data[data.Keys[0]])["U_MaxStdWO"];
                                mainItem.AspectPoints.U_MaxPrevWO = (string)(data[data.Keys[0]])["U_MaxPrevWO"];
                                mainItem.AspectPoints.U_MaxExtremeWO = (string)(data[data.Keys[0]])["U_MaxExtremeWO"];

                                // U_Date is set from the local clock at the moment of selection,
                                // not from a value in the record.
                                mainItem.AspectPoints.U_Date = DateTime.Now;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Copies the point id, its description, and the point type with its
                        // description onto the aspect point line, and stamps U_Date with the
                        // current local time.
                        case "CFLAspPointsPoints":
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_PointId = (string)(data[data.Keys[0]])["U_PointId"];
                                mainItem.AspectPoints.U_PointDescription = (string)(data[data.Keys[0]])["U_PointDescription"];
                                mainItem.AspectPoints.U_PointType = (string)(data[data.Keys[0]])["U_PointType"];
                                mainItem.AspectPoints.U_PointTypeDescription = (string)(data[data.Keys[0]])["U_PointTypeDescription"];
                                mainItem.AspectPoints.U_Date = DateTime.Now;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Only the point type and its description change on the aspect point line.
                        // Unlike the branch before it, this branch does not touch U_Date.
                        case "CFLAspPointsPointTypes":
                            var cflPointType = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflPointType))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_PointType = cflPointType;
                                mainItem.AspectPoints.U_PointTypeDescription = (string)(data[data.Keys[0]])["U_Description"];

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // This branch and the three that follow mirror the Aspects work order
                        // branches above, but they write to the AspectPoints line. Here the chosen
                        // Code becomes the minimum standard work order.
                        case "CFLAspectPointsMinStdMO":
                            var cflAspectPointMinStdWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflAspectPointMinStdWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_MinStdWO = cflAspectPointMinStdWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The chosen Code becomes the maximum standard work order of the aspect
                        // point line.
                        case "CFLAspectPointsMaxStdMO":
                            var cflAspectPoinMaxStdtWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflAspectPoinMaxStdtWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_MaxStdWO = cflAspectPoinMaxStdtWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The chosen Code becomes the minimum preventive work order of the aspect
                        // point line.
                        case "CFLAspectPointsMinPMO":
                            var cflAspectPointMinPrevWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflAspectPointMinPrevWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_MinPrevWO = cflAspectPointMinPrevWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The chosen Code becomes the maximum preventive work order of the aspect
                        // point line.
                        case "CFLAspectPointsMaxPMO":
                            var cflAspectPointMaxPrevWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflAspectPointMaxPrevWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_MaxPrevWO = cflAspectPointMaxPrevWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The chosen Code becomes the minimum extreme work order of the aspect
                        // point line.
                        case "CFLAspectPointsMinExMO":
                            var cflAspectPointMinExtremeWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflAspectPointMinExtremeWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_MinExtremeWO = cflAspectPointMinExtremeWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The chosen Code becomes the maximum extreme work order of the aspect
                        // point line.
                        case "CFLAspectPointsMaxExMO":
                            var cflAspectPointMaxExtremeWO = (string)(data[data.Keys[0]])["Code"];
                            if (!string.IsNullOrEmpty(cflAspectPointMaxExtremeWO))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                mainItem.AspectPoints.U_MaxExtremeWO = cflAspectPointMaxExtremeWO;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Sets the aspect and its description on the Conditions line at the
                        // selected row. The values are read from the U_Aspect and
                        // U_AspectDescription columns rather than from Code.
                        case "CFLCondAspects":

                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);
                                mainItem.Conditions.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Conditions.U_Aspect = (string)(data[data.Keys[0]])["U_Aspect"];
                                mainItem.Conditions.U_AspectDescription = (string)(data[data.Keys[0]])["U_AspectDescription"];

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        case "CFLCondConditions":

                            // The chosen Code is the condition itself, and its description and
                            // class code come from the same record.
                            var cflConditions = (string)(data[data.Keys[0]])["Code"];

                            if (!string.IsNullOrEmpty(cflConditions))
                            {
                                mainItem = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfMainItem) as IMaintainableItem;
                                (mainItem as UIUDOBean).LoadFromForm(form);

                                // The description and class are read from the selection, not from
                                // the document, so reading them before the cursor moves does not
                                // change which line they land on.
                                var description = (string)(data[data.Keys[0]])["U_Description"];
                                var condClass = (string)(data[data.Keys[0]])["U_ClassCode"];
                                mainItem.Conditions.SetCurrentLine(DataSelectorRowNo);

                                mainItem.Conditions.U_Condition = cflConditions;
                                mainItem.Conditions.U_ConditionDescription = description;
                                mainItem.Conditions.U_ConditionClass = condClass;

                                (mainItem as UIUDOBean).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception raised in a branch, such as a failed cast or a missing column,
                    // is passed to ExceptionHandler and is not rethrown. The event therefore
                    // returns normally after the finally block runs.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezing here, rather than at the end of the try block, means the form is
                    // released for redraw even after an error.
                    form.Freeze(false);
                    // Resetting the type to empty and the row to -1 keeps a later selection from
                    // running this branch again or writing to this row.
                    DataSelectorType = "";
                    DataSelectorRowNo = -1;

                    // Both selector objects are disposed every time this block runs, including
                    // when no branch matched or an exception was caught.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                    // Releases the form reference held through the try block. The reference used
                    // for the type check was released before the try block began.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
