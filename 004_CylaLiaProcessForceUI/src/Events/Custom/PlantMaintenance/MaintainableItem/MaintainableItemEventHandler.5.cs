/*
 * Applies a value picked in a data selector to the open maintainable item form. The handler first
 * checks that a selector is active and that the event's form has the expected TypeEx. It then
 * freezes the form and branches on the inherited selector type. Most branches copy the form into a
 * maintainable item bean, point the bean at the row in DataSelectorRowNo when the target is a line
 * field, set one field from the first selected row, write the bean back and move an OK-mode form
 * to update mode. One branch hands the picked meter to PlantMaintenanceTools instead. A finally
 * block unfreezes the form, resets the selector type and row, disposes the selector objects and
 * releases the COM form.
 */
using System;
using System.Collections.Generic;
using System.Text;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;

using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// The attribute's string is the same form type that OnDataSelectionAfter compares against
    /// TypeEx before it acts.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs when a data selector returns. data holds the chosen rows keyed by an int, and each
        /// row maps column names to values. Only the row with the lowest key is ever read, because
        /// SortedList keeps its keys in ascending order and data.Keys[0] is the smallest. For
        /// example, with keys {4, 9}, row 4 is used and row 9 is ignored. DataSelectorType picks
        /// the target field, and DataSelectorRowNo picks the target line.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // With no selector form recorded, the method returns before touching any form. Nothing
            // is frozen, and the selector type, row and holder stay as they were, because the
            // cleanup in the finally block below is never reached.
            if (string.IsNullOrEmpty(DataSelectorHolder.FormUid)) return;
            // This first lookup only reads TypeEx. The COM object is released at once, and the
            // form is fetched again inside the branch.
            Form typeForm = ConnectionHolder.Application.Forms.Item(FormUid);
            string typeEx = typeForm.TypeEx;
            Memory.ReleaseComObject(typeForm);
            // Events from any other form type fall through without doing anything, so the selector
            // state is also left untouched for them.
            if (typeEx == "DORBEFEN_MainItem")
            {
                // This form reference is owned by this branch. It is released last in the finally
                // block, after Freeze(false), which still needs it.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                // The try covers every case, so a failure in any of them still reaches the cleanup
                // in the finally block.
                try
                {
                    // Freezing holds back redraws while the bean rewrites the form. The matching
                    // Freeze(false) is in the finally block, so the form is not left frozen if an
                    // exception is thrown.
                    form.Freeze(true);
                    // An empty selection skips the whole switch, but the finally block still
                    // resets and disposes the selector state.
                    if (data.Count > 0)
                    switch (DataSelectorType)
                    {
                        // Sets the header field U_ParentMICode rather than a line field, so this
                        // case never reads DataSelectorRowNo.
                        case "CFLParentMICodes":
                            // The first row must hold at least one column before "Code" is read.
                            // If that row has no "Code" key, the Dictionary indexer throws
                            // KeyNotFoundException, which the catch block below records.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                // The document is created with an empty code, and LoadFromForm
                                // then fills it with the form's current values. Because of this,
                                // the LoadToForm call after the change writes those same values
                                // back along with the one field changed here.
                                IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                // A null column value casts to a null string, which the next check
                                // treats like an empty one. A value that is not a string throws
                                // InvalidCastException, which the catch block records.
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    // If the picked code equals the current value, the field is
                                    // first cleared and then given the code again. Otherwise it is
                                    // assigned directly. Worked example: current "A" and pick "B"
                                    // gives a single set to "B". Current "A" and pick "A" sets ""
                                    // and then "A". The final value is the picked code either way.
                                    if (maintanableItemBean.U_ParentMICode == _code)
                                        maintanableItemBean.U_ParentMICode = "";
                                    maintanableItemBean.U_ParentMICode = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    // In OK mode the form shows no pending changes. Switching to
                                    // update mode marks the rewritten value as a change to be
                                    // saved. Forms in add or find mode keep their mode.
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // This case does not edit a bean here. It reads "Code" and "U_EntryType"
                        // from the first row and passes them, with the form and selector type, to
                        // PlantMaintenanceTools.PhysicalMeterConnection, together with the meter
                        // readings data held by MaintainableItemContextMenuInitializer. It does
                        // not change the form mode itself.
                        case "PhysicalMeterConnection":
                            // A row of -1 is the value the finally block resets to. Requiring a
                            // row other than -1 means this case only runs when a line was set for
                            // this selection.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && (DataSelectorRowNo != -1))
                            {
                                var uCode = (string)data[data.Keys[0]]["Code"];
                                var uEntryType = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryTypeConverter
                                        .Convert((string)data[data.Keys[0]]["U_EntryType"]);

                                // EntryType.Text is passed on as EntryType.Decimal, and every
                                // other converted entry type is passed unchanged.
                                CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PlantMaintenanceTools.PhysicalMeterConnection(
                                    form,
                                    DataSelectorType,
                                    uCode,
                                    uEntryType == CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType.Text ? CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType.Decimal : uEntryType,
                                    MaintainableItemContextMenuInitializer.MeterReadingsData
                                    );
                            }
                            break;
                        // Unlike most cases, the picked value comes from the "U_AspectPointId"
                        // column rather than "Code". It is written into the EffectiveMeters line.
                        case "CFLEmAspPoints":
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && (DataSelectorRowNo != -1))
                            {
                                IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                var _code = (string)data[data.Keys[0]]["U_AspectPointId"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    // SetCurrentLine moves the line collection to the row the
                                    // selector was opened for, so the property read and write that
                                    // follow act on that line only.
                                    maintanableItemBean.EffectiveMeters.SetCurrentLine(DataSelectorRowNo);

                                    if (maintanableItemBean.EffectiveMeters.U_AspectPointId == _code)
                                        maintanableItemBean.EffectiveMeters.U_AspectPointId = "";
                                    maintanableItemBean.EffectiveMeters.U_AspectPointId = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // This case has no check on the row count or on DataSelectorRowNo. It
                        // builds the bean before checking the code, and writes U_LinkedMICode on
                        // the Points line.
                        case "CFLPointLinkedMICodes":
                            {
                                IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    // The row number is passed exactly as the selector recorded
                                    // it.
                                    maintanableItemBean.Points.SetCurrentLine(DataSelectorRowNo);
                                    if (maintanableItemBean.Points.U_LinkedMICode == _code)
                                        maintanableItemBean.Points.U_LinkedMICode = "";
                                    maintanableItemBean.Points.U_LinkedMICode = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // From here on, most cases read the code first and only build the bean
                        // when the code is non-empty. An empty pick therefore loads nothing from
                        // the form and leaves it unchanged.
                        case "CFLPointMESIPCodes":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    // The Points line is selected before U_MESIPCode is compared
                                    // and set on it.
                                    maintanableItemBean.Points.SetCurrentLine(DataSelectorRowNo);

                                    if (maintanableItemBean.Points.U_MESIPCode == _code)
                                        maintanableItemBean.Points.U_MESIPCode = "";
                                    maintanableItemBean.Points.U_MESIPCode = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MESRWID on the AspectPoints line by plain assignment. There is
                        // no clear-then-set step for a repeated code here.
                        case "CFLAspPointsMESIPCodes":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    // The row index picks the aspect point line that receives the
                                    // code.
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                    maintanableItemBean.AspectPoints.U_MESRWID = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Same clear-then-set pattern as above, applied to U_PointType on the
                        // Points line.
                        case "CFLPointTypes":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.Points.SetCurrentLine(DataSelectorRowNo);

                                    if (maintanableItemBean.Points.U_PointType == _code)
                                        maintanableItemBean.Points.U_PointType = "";
                                    maintanableItemBean.Points.U_PointType = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Targets the Aspects lines, writing U_Aspect from the "Code" column.
                        case "CFLInspectionAspects":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    // Line selection has to come before the comparison, so the
                                    // equality check reads the value on the selected row.
                                    maintanableItemBean.Aspects.SetCurrentLine(DataSelectorRowNo);

                                    if (maintanableItemBean.Aspects.U_Aspect == _code)
                                        maintanableItemBean.Aspects.U_Aspect = "";
                                    maintanableItemBean.Aspects.U_Aspect = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MethodCode on the Aspects line, using the clear-then-set step
                        // for a repeated code.
                        case "CFLAspectsMethods":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.Aspects.SetCurrentLine(DataSelectorRowNo);

                                    if (maintanableItemBean.Aspects.U_MethodCode == _code)
                                        maintanableItemBean.Aspects.U_MethodCode = "";
                                    maintanableItemBean.Aspects.U_MethodCode = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes the same U_MethodCode field, but on the AspectPoints lines
                        // instead of Aspects.
                        case "CFLAspPointsMethods":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                    if (maintanableItemBean.AspectPoints.U_MethodCode == _code)
                                        maintanableItemBean.AspectPoints.U_MethodCode = "";
                                    maintanableItemBean.AspectPoints.U_MethodCode = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // This case and the five after it each write one of the six min/max fields
                        // on the Aspects line: U_MinStdWO, U_MaxStdWO, U_MinPrevWO, U_MaxPrevWO,
                        // U_MinExtremeWO and U_MaxExtremeWO. Each uses a direct assignment with no
                        // clear step.
                        case "CFLAspectMinStdMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    // A direct assignment. If the same code is picked again, the
                                    // value simply stays the same.
                                    maintanableItemBean.Aspects.U_MinStdWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Counterpart of the case above, writing the max field U_MaxStdWO.
                        case "CFLAspectMaxStdMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    // Same flow as U_MinStdWO above. Only the target property
                                    // differs.
                                    maintanableItemBean.Aspects.U_MaxStdWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MinPrevWO on the Aspects line.
                        case "CFLAspectMinPMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    maintanableItemBean.Aspects.U_MinPrevWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MaxPrevWO on the Aspects line.
                        case "CFLAspectMaxPMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    maintanableItemBean.Aspects.U_MaxPrevWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MinExtremeWO on the Aspects line.
                        case "CFLAspectMinExMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    maintanableItemBean.Aspects.U_MinExtremeWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MaxExtremeWO, the last of the six Aspects min/max cases.
                        case "CFLAspectMaxExMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.Aspects.SetCurrentLine(DataSelectorRowNo);
                                    maintanableItemBean.Aspects.U_MaxExtremeWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Reads the "U_Aspect" column instead of "Code". It requires a non-empty
                        // first row and a row number other than -1 before writing U_Aspect on the
                        // AspectPoints line.
                        case "CFLAspPointsAspects":
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && (DataSelectorRowNo != -1))
                            {
                                // If the selection has no "U_Aspect" column, the indexer throws
                                // KeyNotFoundException, which the catch block records.
                                var _code = (string)data[data.Keys[0]]["U_Aspect"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                    if (maintanableItemBean.AspectPoints.U_Aspect == _code)
                                        maintanableItemBean.AspectPoints.U_Aspect = "";
                                    maintanableItemBean.AspectPoints.U_Aspect = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Reads the "U_PointId" column and writes it to U_PointId on the
                        // AspectPoints line, with the same guard as the case above.
                        case "CFLAspPointsPoints":
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && (DataSelectorRowNo != -1))
                            {
                                var _code = (string)data[data.Keys[0]]["U_PointId"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                    if (maintanableItemBean.AspectPoints.U_PointId == _code)
                                        maintanableItemBean.AspectPoints.U_PointId = "";
                                    maintanableItemBean.AspectPoints.U_PointId = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_PointType on the AspectPoints line from the "Code" column.
                        case "CFLAspPointsPointTypes":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);

                                    // The comparison uses the interface property, but both
                                    // assignments go through an "as AspectPoint" cast. If the
                                    // collection is not an AspectPoint, the cast yields null and
                                    // the assignment throws NullReferenceException, which the
                                    // catch block records.
                                    if (maintanableItemBean.AspectPoints.U_PointType == _code)
                                        (maintanableItemBean.AspectPoints as AspectPoint).U_PointType = "";
                                    (maintanableItemBean.AspectPoints as AspectPoint).U_PointType = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // This case and the five after it mirror the six Aspects min/max cases,
                        // but write the AspectPoints line.
                        case "CFLAspectPointsMinStdMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    // A direct assignment with no clear step, the same as the
                                    // Aspects min/max cases.
                                    maintanableItemBean.AspectPoints.U_MinStdWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MaxStdWO on the AspectPoints line.
                        case "CFLAspectPointsMaxStdMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    maintanableItemBean.AspectPoints.U_MaxStdWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MinPrevWO on the AspectPoints line.
                        case "CFLAspectPointsMinPMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    maintanableItemBean.AspectPoints.U_MinPrevWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MaxPrevWO on the AspectPoints line.
                        case "CFLAspectPointsMaxPMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    maintanableItemBean.AspectPoints.U_MaxPrevWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MinExtremeWO on the AspectPoints line.
                        case "CFLAspectPointsMinExMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    maintanableItemBean.AspectPoints.U_MinExtremeWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes U_MaxExtremeWO, the last of the AspectPoints min/max cases.
                        case "CFLAspectPointsMaxExMO":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                                    maintanableItemBean.AspectPoints.U_MaxExtremeWO = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Reads the "U_Aspect" column into U_Aspect on the Conditions line. It is
                        // guarded on a non-empty first row and a row number other than -1.
                        case "CFLCondAspects":
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && (DataSelectorRowNo != -1))
                            {
                                var _code = (string)data[data.Keys[0]]["U_Aspect"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    // Conditions is positioned on the selector's row before the
                                    // value is compared and set.
                                    maintanableItemBean.Conditions.SetCurrentLine(DataSelectorRowNo);

                                    if (maintanableItemBean.Conditions.U_Aspect == _code)
                                        maintanableItemBean.Conditions.U_Aspect = "";
                                    maintanableItemBean.Conditions.U_Aspect = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;
                        // Writes the "Code" column into U_Condition on the Conditions line, using
                        // the clear-then-set step.
                        case "CFLCondConditions":
                            {
                                var _code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(_code))
                                {
                                    IMaintainableItem maintanableItemBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                                    ((UIUDOBean)maintanableItemBean).LoadFromForm(form);
                                    maintanableItemBean.Conditions.SetCurrentLine(DataSelectorRowNo);

                                    if (maintanableItemBean.Conditions.U_Condition == _code)
                                        maintanableItemBean.Conditions.U_Condition = "";
                                    maintanableItemBean.Conditions.U_Condition = _code;

                                    ((UIUDOBean)maintanableItemBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            // Any DataSelectorType not listed here matches no case, so nothing
                            // changes, but the cleanup in the finally block still runs.
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is recorded and not rethrown. The event therefore ends
                    // normally, and the form keeps whatever was written before the failure.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form is unfrozen first, while the form reference is still held.
                    form.Freeze(false);
                    // Resetting the type and setting the row to -1 on every path, including
                    // failures, keeps a later selection from reusing this one's target. The
                    // row-guarded cases test for that -1.
                    DataSelectorType = "";
                    DataSelectorRowNo = -1;
                    // The selector form is disposed before the holder that recorded its FormUid.
                    DataSelectorForm.Dispose();

                    // After this disposal, a later call only reaches the form-type check if the
                    // holder reports a FormUid again; an empty one makes the method return at the
                    // first check.
                    DataSelectorHolder.Dispose();
                    // The COM form fetched for this branch is released last, once nothing in the
                    // handler uses it.
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
