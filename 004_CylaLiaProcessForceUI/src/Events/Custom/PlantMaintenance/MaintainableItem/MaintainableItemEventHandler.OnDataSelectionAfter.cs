/*
 * Copies the record a user picked in a data selector into the open maintainable-item form. The
 * handler looks up the form by its unique ID and goes on only for the maintainable-item form type.
 * It freezes the form and branches on the selector type and row number kept in class members.
 * Nearly every branch makes the same round trip: build an empty maintainable-item document, fill
 * it from the form, move one line collection to the stored row, write the picked values, push the
 * document back to the form, and switch an unchanged form to update mode. A finally block then
 * unfreezes the form, clears the selector type and row, disposes the selector objects and releases
 * the COM form reference, whether the branch succeeded or threw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [ExtremeLoggingAspect]
    internal partial class MaintainableItemEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Each entry of the data list maps column names to values for one picked row. Only the
        /// entry at Keys[0] is ever read. That is the smallest key, because SortedList keeps its
        /// keys in ascending order, so with keys {3, 7} every lookup goes to data[3] and later rows
        /// are ignored. FormUid picks the form to edit, and DataSelectorHolder.FormUid only decides
        /// whether anything runs at all.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // With no form UID held, the method returns at once and leaves the selector type, row
            // number and selector objects untouched.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                // This lookup sits outside the try block, so an unknown FormUid raises here
                // without reaching ExceptionHandler and without the cleanup in the finally block.
                Form typeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                string typeEx = typeForm.TypeEx;
                // This reference is only needed to read TypeEx, so it is released at once. The
                // form that gets edited is fetched again below and released in the finally block.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(typeForm);
                // The comparison is exact and case-sensitive. Any other form type skips the whole
                // block, so the selector state is not reset for it.
                if (typeEx == "DORBEFEN_MainItem")
                {
                    // This second COM reference is the one the method owns. It must stay alive
                    // until the finally block, which both unfreezes and releases it.
                    Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        // Freezing stops the client from redrawing while LoadToForm rewrites many
                        // fields. The matching Freeze(false) is in the finally block, so an
                        // exception cannot leave the form frozen.
                        form.Freeze(true);
                        // When data is empty no case runs, but the finally block still clears the
                        // selector type and row and disposes the selector.
                        if (data.Count > 0)
                        switch (DataSelectorType)
                        {
                            // The parent item code, name, type, branch and department are header
                            // fields, so this branch moves to no line and does not look at
                            // DataSelectorRowNo.
                            case "CFLParentMICodes":
                                if (data.Count > 0)
                                {
                                    // An empty row dictionary would make every key lookup below
                                    // throw KeyNotFoundException, so such a row is skipped.
                                    if (data[data.Keys[0]].Count > 0)
                                    {
                                        // The document starts empty and is only useful after
                                        // LoadFromForm. Each branch builds its own instance, so no
                                        // document state carries over between selections.
                                        IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                        mainMaintenanceItem.LoadFromForm(form, true);
                                        // The parent fields are set through the concrete
                                        // MaintainableItem type. If the factory returned another
                                        // implementation, `as` would give null, the next line
                                        // would throw NullReferenceException, and the catch below
                                        // would handle it.
                                        API.Documents.PlantMaintenance.MaintainableItem.MaintainableItem maintenanceItem = (mainMaintenanceItem as API.Documents.PlantMaintenance.MaintainableItem.MaintainableItem);
                                        // These casts require the Code and U_Description values to
                                        // be strings or null. A DBNull or numeric value throws
                                        // InvalidCastException, which ends in the catch block
                                        // before the form is touched.
                                        maintenanceItem.U_ParentMICode = (string)data[data.Keys[0]]["Code"];
                                        maintenanceItem.U_ParentMIName = (string)data[data.Keys[0]]["U_Description"];
                                        // The two-letter type code becomes the enum: "LN" gives
                                        // Line, "SM" gives SubLine, "PN" gives Panel and "AT"
                                        // gives Attachment.
                                        switch ((string)data[data.Keys[0]]["U_MIType"])
                                        {
                                            case "LN":
                                                maintenanceItem.U_ParentMIType = MaintainableItemType.Line;
                                                break;
                                            case "SM":
                                                maintenanceItem.U_ParentMIType = MaintainableItemType.SubLine;
                                                break;
                                            case "PN":
                                                maintenanceItem.U_ParentMIType = MaintainableItemType.Panel;
                                                break;
                                            case "AT":
                                                maintenanceItem.U_ParentMIType = MaintainableItemType.Attachment;
                                                break;
                                            default:
                                                // Any other code, including null or an empty string,
                                                // falls back to Line. For example "XX" is stored as
                                                // Line with no error.
                                                maintenanceItem.U_ParentMIType = MaintainableItemType.Line;
                                                break;
                                        }

                                        // Branch and department are taken from the picked parent
                                        // row as well, overwriting whatever the form held.
                                        maintenanceItem.U_Branch = (string)data[data.Keys[0]]["U_Branch"];
                                        maintenanceItem.U_Department = (string)data[data.Keys[0]]["U_Department"];
                                        // LoadToForm writes the whole document back, so fields
                                        // this branch did not change are refreshed with the values
                                        // LoadFromForm just read.
                                        mainMaintenanceItem.LoadToForm(form);
                                        // Moving from OK to update mode marks the form as changed
                                        // so the new values can be saved. A form in add or find
                                        // mode keeps its mode.
                                        if (form.Mode == BoFormMode.fm_OK_MODE)
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                break;

                            // This branch does not edit the document itself. It passes the form,
                            // the selector type, the meter code, the entry type and the shared
                            // MeterReadingsData to PlantMaintenanceTools.PhysicalMeterConnection.
                            case "PhysicalMeterConnection":
                                if (data.Count <= 0) break;
                                if (data[data.Keys[0]].Count <= 0) break;
                                // A row number of -1 is the value the finally block resets to, so
                                // it means no target line was recorded. The branch then does
                                // nothing.
                                if (DataSelectorRowNo == -1) break;
                                {
                                    var meterCode = (string)data[data.Keys[0]]["Code"];
                                    // The U_EntryType value goes through EntryTypeConverter, so
                                    // the selector row must carry that column as a string.
                                    var entryType = API.Documents.PlantMaintenance.MeterReading.EntryTypeConverter.Convert((string)data[data.Keys[0]]["U_EntryType"]);
                                    // Kilometers is passed on as Manual and every other entry type
                                    // is passed unchanged. For example, a meter whose converted
                                    // type is Kilometers is connected as Manual.
                                    PlantMaintenanceTools.PhysicalMeterConnection(form, DataSelectorType, meterCode,
                                        (entryType == API.Documents.PlantMaintenance.MeterReading.EntryType.Kilometers
                                            ? API.Documents.PlantMaintenance.MeterReading.EntryType.Manual
                                            : entryType),
                                        MaintainableItemContextMenuInitializer.MeterReadingsData);
                                }
                                break;

                            // Fills the aspect point ID and description on the effective-meter
                            // line at DataSelectorRowNo, after the same empty-data and -1 row
                            // checks used for meter connection.
                            case "CFLEmAspPoints":
                                if (data.Count <= 0) break;
                                if (data[data.Keys[0]].Count <= 0) break;
                                if (DataSelectorRowNo == -1) break;
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    EffectiveMeter effectiveMeter = (mainMaintenanceItem.EffectiveMeters as EffectiveMeter);
                                    // SetCurrentLine must come before the setters, because each
                                    // setter writes to whichever line the collection points at.
                                    // Swapping the order would write the values to the wrong row.
                                    effectiveMeter.SetCurrentLine(DataSelectorRowNo);
                                    effectiveMeter.U_AspectPointId = (string)data[data.Keys[0]]["U_AspectPointId"];
                                    effectiveMeter.U_AspectPointDescription = (string)data[data.Keys[0]]["U_Description"];
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // Writes the linked item code together with its class and category
                            // onto the current Points line.
                            case "CFLPointLinkedMICodes":
                                // This case and the ones like it check only for an empty Code.
                                // An empty selection is skipped before the switch. There is no
                                // row -1 guard, so they rely on a line being selected.
                                var pointLinkedMACode = (string)data[data.Keys[0]]["Code"];
                                // A null or empty Code skips the write, but the lookup itself
                                // still throws if the row has no Code column.
                                if (!string.IsNullOrEmpty(pointLinkedMACode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.Points.SetCurrentLine(DataSelectorRowNo);
                                    // The code was already read and checked above, so the same
                                    // value goes into U_LinkedMICode without a second lookup.
                                    mainMaintenanceItem.Points.U_LinkedMICode = pointLinkedMACode;
                                    mainMaintenanceItem.Points.U_LinkedMIClassCode = (string)data[data.Keys[0]]["U_MIClass"];
                                    mainMaintenanceItem.Points.U_LinkedMICategory = (string)data[data.Keys[0]]["U_MICategory"];
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // Puts the picked MESIP code, description and category onto the
                            // current Points line.
                            case "CFLPointMESIPCodes":
                                var pointMESIPCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(pointMESIPCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    // The MESIP fields are set through the concrete Point type
                                    // reached with `as`. If the collection is some other type, the
                                    // call below throws and the catch handles it.
                                    Point point = (mainMaintenanceItem.Points as Point);
                                    point.SetCurrentLine(DataSelectorRowNo);
                                    point.U_MESIPCode = pointMESIPCode;
                                    point.U_MESIPDescription = (string)data[data.Keys[0]]["U_Description"];
                                    point.U_MESIPCategory = (string)data[data.Keys[0]]["U_Category"];
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // Only the code is copied here. It goes into U_MESRWID on the current
                            // AspectPoints line, and no description is read.
                            case "CFLAspPointsMESIPCodes":
                                var asppointMESIPCodes = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(asppointMESIPCodes))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.AspectPoints.U_MESRWID = asppointMESIPCodes;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // Sets point type and class on the current Points line. The class
                            // description is read from a column named ClassDescription, without
                            // the U_ prefix the other columns have, so the selector row must
                            // supply that exact key.
                            case "CFLPointTypes":
                                var pointType = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(pointType))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    Point point = (mainMaintenanceItem.Points as Point);
                                    point.SetCurrentLine(DataSelectorRowNo);
                                    point.U_PointType = pointType;
                                    point.U_PointTypeDescription = (string)data[data.Keys[0]]["U_Description"];
                                    point.U_ClassCode = (string)data[data.Keys[0]]["U_ClassCode"];
                                    point.U_ClassDescription = (string)data[data.Keys[0]]["ClassDescription"];
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // Fills a whole Aspects line from the picked aspect. The row's
                            // U_MeterUnit value goes into the line's U_Uom field.
                            case "CFLInspectionAspects":
                                var aspect = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspect))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    Aspect aspectItem = (mainMaintenanceItem.Aspects as Aspect);
                                    aspectItem.SetCurrentLine(DataSelectorRowNo);
                                    aspectItem.U_Aspect = aspect;
                                    aspectItem.U_AspectDescription = (string)data[data.Keys[0]]["U_Description"];
                                    aspectItem.U_AspectClassCode = (string)data[data.Keys[0]]["U_ClassCode"];
                                    aspectItem.U_AspectClassDescription = (string)data[data.Keys[0]]["ClassDescription"];
                                    aspectItem.U_Uom = (string)data[data.Keys[0]]["U_MeterUnit"];
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // Writes the measuring method and its class onto the current Aspects
                            // line. Like the aspect branch, it reads the class description from
                            // the ClassDescription column.
                            case "CFLAspectsMethods":
                                var aspectsMethods = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspectsMethods))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    Aspect aspectItem = (mainMaintenanceItem.Aspects as Aspect);
                                    aspectItem.SetCurrentLine(DataSelectorRowNo);
                                    aspectItem.U_MethodCode = aspectsMethods;
                                    aspectItem.U_MethodDescription = (string)data[data.Keys[0]]["U_Description"];
                                    aspectItem.U_MethodClassCode = (string)data[data.Keys[0]]["U_ClassCode"];
                                    aspectItem.U_MethodClassDescription = (string)data[data.Keys[0]]["ClassDescription"];
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // For aspect points only the method code and class code are written.
                            // No description column is read.
                            case "CFLAspPointsMethods":
                                var aspectPointsMethods = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspectPointsMethods))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.AspectPoints.U_MethodCode = aspectPointsMethods;
                                    mainMaintenanceItem.AspectPoints.U_MethodClassCode = (string)data[data.Keys[0]]["U_ClassCode"];
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // This branch and the five after it each copy one work-order code into
                            // the current Aspects line. MinStdMO goes to U_MinStdWO, MaxStdMO to
                            // U_MaxStdWO, MinPMO to U_MinPrevWO, MaxPMO to U_MaxPrevWO, MinExMO to
                            // U_MinExtremeWO and MaxExMO to U_MaxExtremeWO.
                            case "CFLAspectMinStdMO":
                                var aspectMinStdMOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspectMinStdMOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.Aspects.U_MinStdWO = aspectMinStdMOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            case "CFLAspectMaxStdMO":
                                var aspectMaxStdMOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspectMaxStdMOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.Aspects.U_MaxStdWO = aspectMaxStdMOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // The preventive minimum code goes into U_MinPrevWO, the field the
                            // aspect-point template copy below also fills.
                            case "CFLAspectMinPMO":
                                var aspectMinPMOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspectMinPMOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.Aspects.U_MinPrevWO = aspectMinPMOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            case "CFLAspectMaxPMO":
                                var aspectMaxPMOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspectMaxPMOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.Aspects.U_MaxPrevWO = aspectMaxPMOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // The extreme minimum code goes into U_MinExtremeWO. No other column
                            // of the picked row is read.
                            case "CFLAspectMinExMO":
                                var aspectMinExMOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspectMinExMOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.Aspects.U_MinExtremeWO = aspectMinExMOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            case "CFLAspectMaxExMO":
                                var aspectMaxExMOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspectMaxExMOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.Aspects.U_MaxExtremeWO = aspectMaxExMOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // Copies a whole aspect template row onto the current aspect-point
                            // line: aspect, method, nominal value, unit, the minimum and maximum
                            // limits, and the work-order code for each limit.
                            case "CFLAspPointsAspects":
                                if (data.Count > 0)
                                {
                                    if (data[data.Keys[0]].Count > 0)
                                    {
                                        // This break leaves the switch section and not only the
                                        // if, so with no recorded row nothing is loaded and the
                                        // finally block runs next.
                                        if (DataSelectorRowNo == -1)
                                            break;
                                        IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                        mainMaintenanceItem.LoadFromForm(form, true);
                                        AspectPoint aspectPoints = (mainMaintenanceItem.AspectPoints as AspectPoint);
                                        aspectPoints.SetCurrentLine(DataSelectorRowNo);
                                        aspectPoints.U_Aspect = (string)data[data.Keys[0]]["U_Aspect"];
                                        aspectPoints.U_AspectDescription = (string)data[data.Keys[0]]["U_AspectDescription"];
                                        aspectPoints.U_MethodCode = (string)data[data.Keys[0]]["U_MethodCode"];
                                        // Unboxing with (double) needs the boxed value to be
                                        // exactly a double. A boxed decimal, int or DBNull throws
                                        // InvalidCastException, which the catch records before
                                        // LoadToForm runs, so the form keeps its earlier values.
                                        aspectPoints.U_NominalValue = (double)data[data.Keys[0]]["U_NominalValue"];
                                        aspectPoints.U_Uom = (string)data[data.Keys[0]]["U_Uom"];
                                        aspectPoints.U_MinExtreme = (double)data[data.Keys[0]]["U_MinExtreme"];
                                        aspectPoints.U_MinCritical = (double)data[data.Keys[0]]["U_MinCritical"];
                                        // This value is written through the interface property and
                                        // not the aspectPoints variable. Both refer to the same
                                        // object, because aspectPoints is that object cast with
                                        // `as`, so it lands on the same current line.
                                        mainMaintenanceItem.AspectPoints.U_MinPreventive = (double)data[data.Keys[0]]["U_MinPreventive"];
                                        aspectPoints.U_MinStdWO = (string)data[data.Keys[0]]["U_MinStdWO"];
                                        aspectPoints.U_MinPrevWO = (string)data[data.Keys[0]]["U_MinPrevWO"];
                                        aspectPoints.U_MinExtremeWO = (string)data[data.Keys[0]]["U_MinExtremeWO"];
                                        aspectPoints.U_MaxExtreme = (double)data[data.Keys[0]]["U_MaxExtreme"];
                                        aspectPoints.U_MaxCritical = (double)data[data.Keys[0]]["U_MaxCritical"];
                                        aspectPoints.U_MaxPreventive = (double)data[data.Keys[0]]["U_MaxPreventive"];
                                        aspectPoints.U_MaxStdWO = (string)data[data.Keys[0]]["U_MaxStdWO"];
                                        aspectPoints.U_MaxPrevWO = (string)data[data.Keys[0]]["U_MaxPrevWO"];
                                        aspectPoints.U_MaxExtremeWO = (string)data[data.Keys[0]]["U_MaxExtremeWO"];
                                        // The line is stamped with the local time of the
                                        // selection, not a value from the picked row.
                                        aspectPoints.U_Date = DateTime.Now;
                                        mainMaintenanceItem.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE)
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                break;

                            // Copies point ID, description, type and type description onto the
                            // current aspect-point line and stamps it with the local time, after
                            // the same empty-data and -1 row checks.
                            case "CFLAspPointsPoints":
                                if (data.Count > 0)
                                {
                                    if (data[data.Keys[0]].Count > 0)
                                    {
                                        if (DataSelectorRowNo == -1)
                                            break;
                                        IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                        mainMaintenanceItem.LoadFromForm(form, true);
                                        AspectPoint aspectPoint = (mainMaintenanceItem.AspectPoints as AspectPoint);
                                        aspectPoint.SetCurrentLine(DataSelectorRowNo);
                                        aspectPoint.U_PointId = (string)data[data.Keys[0]]["U_PointId"];
                                        aspectPoint.U_PointDescription = (string)data[data.Keys[0]]["U_PointDescription"];
                                        aspectPoint.U_PointType = (string)data[data.Keys[0]]["U_PointType"];
                                        aspectPoint.U_PointTypeDescription = (string)data[data.Keys[0]]["U_PointTypeDescription"];
                                        aspectPoint.U_Date = DateTime.Now;
                                        mainMaintenanceItem.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE)
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                break;

                            // Sets only the point type and its description on the current
                            // aspect-point line. Point ID and date are left as they are.
                            case "CFLAspPointsPointTypes":
                                var aspPoPointType = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspPoPointType))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    AspectPoint AspectPoint = (mainMaintenanceItem.AspectPoints as AspectPoint);
                                    AspectPoint.SetCurrentLine(DataSelectorRowNo);
                                    AspectPoint.U_PointType = aspPoPointType;
                                    AspectPoint.U_PointTypeDescription = (string)data[data.Keys[0]]["U_Description"];
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // These six branches mirror the aspect work-order branches but write
                            // into the current AspectPoints line. MinStdMO goes to U_MinStdWO,
                            // MaxStdMO to U_MaxStdWO, MinPMO to U_MinPrevWO, MaxPMO to
                            // U_MaxPrevWO, MinExMO to U_MinExtremeWO and MaxExMO to
                            // U_MaxExtremeWO.
                            case "CFLAspectPointsMinStdMO":
                                var aspPoMinstdMOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspPoMinstdMOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.AspectPoints.U_MinStdWO = aspPoMinstdMOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            case "CFLAspectPointsMaxStdMO":
                                var aspPoMaxstdMOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspPoMaxstdMOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.AspectPoints.U_MaxStdWO = aspPoMaxstdMOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // The preventive minimum code for the aspect point goes into
                            // U_MinPrevWO on the row chosen by DataSelectorRowNo.
                            case "CFLAspectPointsMinPMO":
                                var aspPoMinpmOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspPoMinpmOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.AspectPoints.U_MinPrevWO = aspPoMinpmOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            case "CFLAspectPointsMaxPMO":
                                var aspPoMaxpmOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspPoMaxpmOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.AspectPoints.U_MaxPrevWO = aspPoMaxpmOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // The extreme minimum code for the aspect point goes into
                            // U_MinExtremeWO. Other fields on the line are left unchanged.
                            case "CFLAspectPointsMinExMO":
                                var aspPoMinExMOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspPoMinExMOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.AspectPoints.U_MinExtremeWO = aspPoMinExMOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            case "CFLAspectPointsMaxExMO":
                                var aspPoMaxExMOCode = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(aspPoMaxExMOCode))
                                {
                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    mainMaintenanceItem.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    mainMaintenanceItem.AspectPoints.U_MaxExtremeWO = aspPoMaxExMOCode;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // Sets the aspect and its description on the current Conditions line.
                            // The values come from U_Aspect and U_AspectDescription columns, not
                            // from Code.
                            case "CFLCondAspects":
                                if (data.Count > 0)
                                {
                                    if (data[data.Keys[0]].Count > 0)
                                    {
                                        if (DataSelectorRowNo == -1)
                                            break;
                                        IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                        mainMaintenanceItem.LoadFromForm(form, true);
                                        API.Documents.PlantMaintenance.MaintainableItem.Condition condition = (mainMaintenanceItem.Conditions as API.Documents.PlantMaintenance.MaintainableItem.Condition);
                                        condition.SetCurrentLine(DataSelectorRowNo);
                                        condition.U_Aspect = (string)data[data.Keys[0]]["U_Aspect"];
                                        condition.U_AspectDescription = (string)data[data.Keys[0]]["U_AspectDescription"];
                                        mainMaintenanceItem.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE)
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                break;

                            // Writes the condition code, description and class onto the current
                            // Conditions line. Only an empty code skips the write.
                            case "CFLCondConditions":
                                var condition1 = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(condition1))
                                {

                                    IMaintainableItem mainMaintenanceItem = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                                    mainMaintenanceItem.LoadFromForm(form, true);
                                    // The description and class are read into locals before the
                                    // line is positioned. They come from the selector row, so
                                    // reading them earlier changes nothing.
                                    var conditionDesc = (string)data[data.Keys[0]]["U_Description"];
                                    var conditionClass = (string)data[data.Keys[0]]["U_ClassCode"];
                                    API.Documents.PlantMaintenance.MaintainableItem.Condition condition = (mainMaintenanceItem.Conditions as API.Documents.PlantMaintenance.MaintainableItem.Condition);
                                    condition.SetCurrentLine(DataSelectorRowNo);
                                    condition.U_Condition = condition1;
                                    condition.U_ConditionDescription = conditionDesc;
                                    condition.U_ConditionClass = conditionClass;
                                    mainMaintenanceItem.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from a branch ends here and is passed to ExceptionHandler
                        // with its message and the exception itself. Missing columns, failed casts
                        // or document errors are all examples. If the failure comes before
                        // LoadToForm, the form keeps the values it had.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Unfreezing here means the form is redrawn on success, on a handled error
                        // and when no case matched.
                        form.Freeze(false);
                        // Clearing the type and setting the row back to -1 makes a later selection
                        // without fresh values fall through every case, or hit the -1 checks,
                        // instead of reusing this one.
                        DataSelectorType = "";
                        DataSelectorRowNo = -1;
                        // Both selector objects are disposed after every handled selection on this
                        // form type, so each new selection needs a fresh selector.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                        // Releasing the COM reference last keeps it valid for the Freeze(false)
                        // call above.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
        }
    }
}
