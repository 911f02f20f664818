/*
 * Copies a record chosen in a data-selector window into an open maintainable-item form.
 * OnDataSelectionAfter first checks that a selector is active and that the target form has the
 * expected TypeEx. It then branches on DataSelectorType, which names the selector that was opened.
 * Most branches build a maintainable-item bean through the factory, fill it from the form, and
 * overwrite either header fields or the fields of the row given by DataSelectorRowNo. They then
 * push the bean back into the form and move an OK-mode form into update mode. The form stays
 * frozen meanwhile, and afterwards the selector type, row number, selector form and holder are
 * reset or disposed so a later selection does not see this one's values.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    using System;
    using System.Collections.Generic;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
    using SAPbouiCOM;

    /// <summary>
    /// The attribute names the same form type string that the TypeEx test in OnDataSelectionAfter
    /// compares against, so the two literals have to be kept in step if either changes.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    internal class MaintainableItemEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// data is keyed by an int and sorted by key. Every branch reads only data.Keys[0], the
        /// entry with the lowest key, so when several rows are selected the others are ignored.
        /// Each entry maps column names to boxed values, which the branches cast directly to string
        /// or double.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Forms.Item is only called when a selector is active. The
            // test reads DataSelectorHolder.FormUid, not the FormUid argument. It then confirms
            // that the receiving form is a maintainable-item form, because this handler ignores
            // selections meant for other forms.
            if (string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                // This return comes before the try, so the finally block does not run. The form is
                // never fetched, and DataSelectorType and DataSelectorRowNo keep whatever values
                // they had.
                return;
            }

            // Fetches the COM form object for the event's form. Every path after this releases it,
            // either in the type check just below or in the finally block.
            var form = ConnectionHolder.Application.Forms.Item(FormUid);
            // Selections aimed at any other form type are dropped here. This return is also
            // outside the try, so only the form reference is released and the selector state is
            // left as it was.
            if (form.TypeEx != "DORBEFEN_MainItem")
            {
                Memory.ReleaseComObject(form);
                return;
            }
            try
            {
                // Freezing suspends redraw while several fields are written. The finally block
                // unfreezes the form even when a branch returns early or throws; without that the
                // form would stay frozen.
                form.Freeze(true);
                // With no selected rows the switch is skipped entirely, so data.Keys[0], which
                // would throw on an empty list, is never read. The cleanup in finally still runs.
                if (data.Count > 0)
                switch (DataSelectorType)
                {
                    // Header-level pick of a parent maintainable item. Unlike the row branches it
                    // writes no collection line, so DataSelectorRowNo is not checked.
                    case "CFLParentMICodes":
                        // Besides the outer count, this requires the first row's dictionary to
                        // hold at least one column. An empty dictionary leaves the form unchanged.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            // The factory call with an empty first argument yields a
                            // maintainable-item document. LoadFromForm then fills it from the
                            // form's current values, so only the fields set below differ when
                            // LoadToForm writes it back. The later branches repeat the same
                            // create, load, edit and write-back sequence.
                            IMaintainableItem mainItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItem as UIUDOBean).LoadFromForm(form);
                            // Code and U_Description of the chosen parent become the parent code
                            // and name. A missing key throws KeyNotFoundException, which the catch
                            // below reports.
                            mainItem.U_ParentMICode = (string)data[data.Keys[0]]["Code"];
                            mainItem.U_ParentMIName = (string)data[data.Keys[0]]["U_Description"];
                            // Maps the parent's two-letter type code to the enum. For example,
                            // "PN" becomes Position and "AT" becomes Attachment. Any code not
                            // listed, including null or an empty string, falls back to Line, the
                            // same value as "LN".
                            switch ((string)data[data.Keys[0]]["U_MIType"])
                            {
                                case "LN":
                                    mainItem.U_ParentMIType = MaintainableItemType.Line;
                                    break;
                                case "SM":
                                    mainItem.U_ParentMIType = MaintainableItemType.Installation;
                                    break;
                                case "PN":
                                    mainItem.U_ParentMIType = MaintainableItemType.Position;
                                    break;
                                case "AT":
                                    mainItem.U_ParentMIType = MaintainableItemType.Attachment;
                                    break;
                                default:
                                    mainItem.U_ParentMIType = MaintainableItemType.Line;
                                    break;
                            }

                            // Branch and department are taken over from the chosen parent together
                            // with its code, name and type.
                            mainItem.U_Branch = (string)data[data.Keys[0]]["U_Branch"];
                            mainItem.U_Department = (string)data[data.Keys[0]]["U_Department"];
                            (mainItem as UIUDOBean).LoadToForm(form);
                            // OK mode marks a form with no pending edits. Switching to update mode
                            // flags the values written above as a change the user can then save.
                            // Forms in add or find mode keep their mode. Every editing branch ends
                            // with this same step.
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Requires a row number other than -1, yet the row is not passed on. Only the
                    // form, the selector type and the chosen Code go to
                    // PlantMaintenanceTools.PhysicalMeterConnection, along with
                    // MaintainableItemContextMenuInitializer.MeterReadingsData. This branch builds
                    // no bean and does not change the form mode itself.
                    case "PhysicalMeterConnection":
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                        {
                            var meterCode = (string)data[data.Keys[0]]["Code"];
                            PlantMaintenance.PlantMaintenanceTools.PhysicalMeterConnection(form,
                              DataSelectorType,
                              meterCode,
                              MaintainableItemContextMenuInitializer.MeterReadingsData);
                        }

                        break;
                    case "CFLEmAspPoints":
                        // Row branches like this one compare DataSelectorRowNo with -1, the value
                        // the finally block sets when no row is pending. A selection without a
                        // target row therefore changes nothing.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            // SetCurrentLine positions the effective-meters collection on the grid
                            // row the selector was opened from. The two assignments after it then
                            // apply to that row only.
                            mainItemCFL.EffectiveMeters.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.EffectiveMeters.U_AspectPointId = (string)data[data.Keys[0]]["U_AspectPointId"];
                            mainItemCFL.EffectiveMeters.U_AspectPointDescription = (string)data[data.Keys[0]]["U_Description"];
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // This branch, and the others that begin by reading Code, guard only against
                    // an empty or null code, not against DataSelectorRowNo. A null value casts to
                    // a null string and also leads to the return below. A missing Code column
                    // throws and is caught.
                    case "CFLPointLinkedMICodes":
                        var linkedMICode = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(linkedMICode))
                        {
                            // This return is inside the try, so the finally block still unfreezes
                            // the form and resets the selector state.
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            // The linked item's code, class and category go into the current line
                            // of the points collection.
                            mainItemCFL.Points.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Points.U_LinkedMICode = linkedMICode;
                            mainItemCFL.Points.U_LinkedMIClassCode = (string)data[data.Keys[0]]["U_MIClass"];
                            mainItemCFL.Points.U_LinkedMICategory = (string)data[data.Keys[0]]["U_MICategory"];
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Same shape as the linked-item branch, but the chosen record fills the MES IP
                    // code, description and category of the current point row.
                    case "CFLPointMESIPCodes":
                        var mesIpCode = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(mesIpCode))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Points.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Points.U_MESIPCode = mesIpCode;
                            mainItemCFL.Points.U_MESIPDescription = (string)data[data.Keys[0]]["U_Description"];
                            mainItemCFL.Points.U_MESIPCategory = (string)data[data.Keys[0]]["U_Category"];
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Only the Code is copied, into U_MESRWID of the current aspect-point row; no
                    // description is taken from the record.
                    case "CFLAspPointsMESIPCodes":
                        var aspPointMESIpCode = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspPointMESIpCode))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_MESRWID = aspPointMESIpCode;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Besides the point type and its description, the class code and class
                    // description are copied. ClassDescription is read without the U_ prefix that
                    // the other columns carry, so the selector result needs a column of exactly
                    // that name or the catch is reached.
                    case "CFLPointTypes":
                        var pointType = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(pointType))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Points.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Points.U_PointType = pointType;
                            mainItemCFL.Points.U_PointTypeDescription = (string)data[data.Keys[0]]["U_Description"];
                            mainItemCFL.Points.U_ClassCode = (string)data[data.Keys[0]]["U_ClassCode"];
                            mainItemCFL.Points.U_ClassDescription = (string)data[data.Keys[0]]["ClassDescription"];
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Fills the current aspects row with the inspection aspect, its description,
                    // its class code and description, and the meter unit, which is stored in
                    // U_Uom.
                    case "CFLInspectionAspects":
                        var aspect = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspect))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Aspects.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Aspects.U_Aspect = aspect;
                            mainItemCFL.Aspects.U_AspectDescription = (string)data[data.Keys[0]]["U_Description"];
                            mainItemCFL.Aspects.U_AspectClassCode = (string)data[data.Keys[0]]["U_ClassCode"];
                            mainItemCFL.Aspects.U_AspectClassDescription = (string)data[data.Keys[0]]["ClassDescription"];
                            mainItemCFL.Aspects.U_Uom = (string)data[data.Keys[0]]["U_MeterUnit"];
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Sets the method of the current aspects row: code, description, class code
                    // and class description. It mirrors the aspect branch above but writes the
                    // U_Method fields.
                    case "CFLAspectsMethods":
                        var method = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(method))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Aspects.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Aspects.U_MethodCode = method;
                            mainItemCFL.Aspects.U_MethodDescription = (string)data[data.Keys[0]]["U_Description"];
                            mainItemCFL.Aspects.U_MethodClassCode = (string)data[data.Keys[0]]["U_ClassCode"];
                            mainItemCFL.Aspects.U_MethodClassDescription = (string)data[data.Keys[0]]["ClassDescription"];
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // For the current aspect-point row only the method code and its class code are
                    // copied, with no description.
                    case "CFLAspPointsMethods":
                        var pointsMethod = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(pointsMethod))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_MethodCode = pointsMethod;
                            mainItemCFL.AspectPoints.U_MethodClassCode = (string)data[data.Keys[0]]["U_ClassCode"];
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // The six branches from here to CFLAspectMaxExMO each write the chosen Code
                    // into one work-order field of the current aspects row: the minimum or maximum
                    // of the standard, preventive or extreme code. For example, a pick under
                    // CFLAspectMinPMO sets U_MinPrevWO and leaves the other five unchanged.
                    case "CFLAspectMinStdMO":
                        var aspectMinStdMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspectMinStdMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Aspects.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Aspects.U_MinStdWO = aspectMinStdMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    case "CFLAspectMaxStdMO":
                        var aspectMaxStdMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspectMaxStdMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Aspects.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Aspects.U_MaxStdWO = aspectMaxStdMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    case "CFLAspectMinPMO":
                        var aspectMinPMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspectMinPMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Aspects.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Aspects.U_MinPrevWO = aspectMinPMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    case "CFLAspectMaxPMO":
                        var aspectMaxPMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspectMaxPMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Aspects.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Aspects.U_MaxPrevWO = aspectMaxPMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    case "CFLAspectMinExMO":
                        var aspectMinExMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspectMinExMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Aspects.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Aspects.U_MinExtremeWO = aspectMinExMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    case "CFLAspectMaxExMO":
                        var aspectMaxExMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspectMaxExMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Aspects.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Aspects.U_MaxExtremeWO = aspectMaxExMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Copies a whole aspect definition into the current aspect-point row: aspect
                    // and description, method, nominal value, unit, the minimum and maximum
                    // extreme, critical and preventive limits, their work-order codes, and a
                    // timestamp.
                    case "CFLAspPointsAspects":
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_Aspect = (string)data[data.Keys[0]]["U_Aspect"];
                            mainItemCFL.AspectPoints.U_AspectDescription = (string)data[data.Keys[0]]["U_AspectDescription"];
                            mainItemCFL.AspectPoints.U_MethodCode = (string)data[data.Keys[0]]["U_MethodCode"];
                            // The (double) casts unbox, so each boxed value must be exactly a
                            // double. A boxed int, a decimal or a null throws. The catch then
                            // reports it before LoadToForm has run, so the form receives none of
                            // this row's values.
                            mainItemCFL.AspectPoints.U_NominalValue = (double)data[data.Keys[0]]["U_NominalValue"];
                            mainItemCFL.AspectPoints.U_Uom = (string)data[data.Keys[0]]["U_Uom"];

                            mainItemCFL.AspectPoints.U_MinExtreme = (double)data[data.Keys[0]]["U_MinExtreme"];
                            mainItemCFL.AspectPoints.U_MinCritical = (double)data[data.Keys[0]]["U_MinCritical"];
                            mainItemCFL.AspectPoints.U_MinPreventive = (double)data[data.Keys[0]]["U_MinPreventive"];
                            mainItemCFL.AspectPoints.U_MinStdWO = (string)data[data.Keys[0]]["U_MinStdWO"];
                            mainItemCFL.AspectPoints.U_MinPrevWO = (string)data[data.Keys[0]]["U_MinPrevWO"];
                            mainItemCFL.AspectPoints.U_MinExtremeWO = (string)data[data.Keys[0]]["U_MinExtremeWO"];

                            mainItemCFL.AspectPoints.U_MaxExtreme = (double)data[data.Keys[0]]["U_MaxExtreme"];
                            mainItemCFL.AspectPoints.U_MaxCritical = (double)data[data.Keys[0]]["U_MaxCritical"];
                            mainItemCFL.AspectPoints.U_MaxPreventive = (double)data[data.Keys[0]]["U_MaxPreventive"];
                            mainItemCFL.AspectPoints.U_MaxStdWO = (string)data[data.Keys[0]]["U_MaxStdWO"];
                            mainItemCFL.AspectPoints.U_MaxPrevWO = (string)data[data.Keys[0]]["U_MaxPrevWO"];
                            mainItemCFL.AspectPoints.U_MaxExtremeWO = (string)data[data.Keys[0]]["U_MaxExtremeWO"];
                            // DateTime.Now stamps the row with the local time of the selection,
                            // not with a value taken from the selector.
                            mainItemCFL.AspectPoints.U_Date = DateTime.Now;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Copies the chosen point's id, description, type and type description into
                    // the current aspect-point row and stamps it with the local time.
                    case "CFLAspPointsPoints":
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_PointId = (string)data[data.Keys[0]]["U_PointId"];
                            mainItemCFL.AspectPoints.U_PointDescription = (string)data[data.Keys[0]]["U_PointDescription"];
                            mainItemCFL.AspectPoints.U_PointType = (string)data[data.Keys[0]]["U_PointType"];
                            mainItemCFL.AspectPoints.U_PointTypeDescription = (string)data[data.Keys[0]]["U_PointTypeDescription"];
                            mainItemCFL.AspectPoints.U_Date = DateTime.Now;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Sets only the point type and its description on the current aspect-point
                    // row. Unlike the point branch above, it leaves U_Date untouched.
                    case "CFLAspPointsPointTypes":
                        var aspPointsPointType = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspPointsPointType))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_PointType = aspPointsPointType;
                            mainItemCFL.AspectPoints.U_PointTypeDescription = (string)data[data.Keys[0]]["U_Description"];
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // These six branches mirror the aspect work-order branches above but write
                    // into the aspect-points collection. For example, CFLAspectPointsMaxExMO sets
                    // U_MaxExtremeWO of the current aspect-point row.
                    case "CFLAspectPointsMinStdMO":
                        var aspStdMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspStdMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_MinStdWO = aspStdMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    case "CFLAspectPointsMaxStdMO":
                        var aspMaxStdMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspMaxStdMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_MaxStdWO = aspMaxStdMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    case "CFLAspectPointsMinPMO":
                        var aspMinPMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspMinPMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_MinPrevWO = aspMinPMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    case "CFLAspectPointsMaxPMO":
                        var aspMaxPMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspMaxPMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_MaxPrevWO = aspMaxPMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    case "CFLAspectPointsMinExMO":
                        var aspMinExMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspMinExMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_MinExtremeWO = aspMinExMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    case "CFLAspectPointsMaxExMO":
                        var aspMaxExMO = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(aspMaxExMO))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.AspectPoints.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.AspectPoints.U_MaxExtremeWO = aspMaxExMO;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Fills the aspect and its description on the current conditions row. The
                    // guard against a row number of -1 applies here, unlike in the condition
                    // branch below.
                    case "CFLCondAspects":
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            mainItemCFL.Conditions.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Conditions.U_Aspect = (string)data[data.Keys[0]]["U_Aspect"];
                            mainItemCFL.Conditions.U_AspectDescription = (string)data[data.Keys[0]]["U_AspectDescription"];
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                    // Fills the condition code, description and class of the current conditions
                    // row. A null or empty Code returns before the bean is built.
                    case "CFLCondConditions":
                        var condition = (string)data[data.Keys[0]]["Code"];
                        if (string.IsNullOrEmpty(condition))
                        {
                            return;
                        }

                        {
                            IMaintainableItem mainItemCFL = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItems) as IMaintainableItem;
                            (mainItemCFL as UIUDOBean).LoadFromForm(form);
                            // Both values are read before SetCurrentLine. The order makes no
                            // difference because reading data does not touch the bean.
                            var conditionDescription = (string)data[data.Keys[0]]["U_Description"];
                            var conditionClass = (string)data[data.Keys[0]]["U_ClassCode"];
                            mainItemCFL.Conditions.SetCurrentLine(DataSelectorRowNo);
                            mainItemCFL.Conditions.U_Condition = condition;
                            mainItemCFL.Conditions.U_ConditionDescription = conditionDescription;
                            mainItemCFL.Conditions.U_ConditionClass = conditionClass;
                            (mainItemCFL as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the branches ends up here and is reported through
                // ExceptionHandler, for example a missing column, a failed cast or a call on a
                // null bean. The form keeps whatever LoadToForm had written before the failure, if
                // anything.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs after every path inside the try, including the early returns on an empty
                // code. The form is unfrozen here so it redraws with any values written.
                form.Freeze(false);
                // An empty type and a row of -1 mean that a later event arriving without a fresh
                // selector matches no case and fails the row guards.
                DataSelectorType = "";
                DataSelectorRowNo = -1;
                // The selector form and holder are disposed only on this path. The two returns
                // before the try leave them in place.
                DataSelectorForm.Dispose();
                DataSelectorHolder.Dispose();
                // The COM reference fetched at the start is released last, once nothing else in
                // the method uses the form.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
