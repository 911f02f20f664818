#pragma warning disable 162
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// The attribute's form type string is the same one passed to OpenMasterDataForm in the
    /// PhsMICode and LinkedMI columns, so those links open another form of this same type, keyed by
    /// the code on the clicked row.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs in the before phase of a matrix link press. FormUID is never read; the form, the
        /// matrix UID, the column UID and the row all come from itemEvent. There is no catch, so an
        /// exception from the factory, the form load, SetCurrentLine or an opener goes to the
        /// caller once the finally has released the form. A matrix or column with no case here
        /// falls through both switches, and only the release runs.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is fetched before the try so the finally block can always refer to it.
            // Every branch reads from this one object, and no branch stores it anywhere else.
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            // The try exists only to pair with the finally below. It makes early returns, breaks
            // and exceptions all pass through the ReleaseComObject call.
            try
            {
                // The matrix item UID decides which child collection of the document is read: MIT1
                // uses EffectiveMeters, MIT4 Points, MIT5 Aspects, MIT6 AspectPoints and MIT7
                // Conditions. Any other item UID does nothing.
                switch (itemEvent.ItemUID)
                {
                    case "DORBEFEN_MIT1":
                        // Within a matrix, the column UID decides which field of the clicked line
                        // is tested and which form is opened. A column with no case here leaves
                        // the click unhandled by this method.
                        switch (itemEvent.ColUID)
                        {
                            case "EmType":
                                IMaintainableItem ikMainItem2 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)ikMainItem2).LoadFromForm(oForm);
                                ((IUDOChildBean)ikMainItem2.EffectiveMeters).SetCurrentLine(itemEvent.Row - 1);
                                // An empty meter type means there is nothing to open, so the
                                // method returns. The finally still releases the form.
                                if (string.IsNullOrEmpty(ikMainItem2.EffectiveMeters.U_EMType))
                                    return;
                                // The dispatcher is asked for the form of this fixed type, and
                                // LoadForm is called on it. The meter type read above only decides
                                // whether this happens; this call does not pass it on.
                                FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                                break;
                            // This column links to another maintainable item master record, keyed
                            // by the physical item code on the meter line.
                            case "PhsMICode":
                                // Like every branch, this one rebuilds the whole document from the
                                // form on each click. Nothing from a previous click is reused.
                                IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem.EffectiveMeters).SetCurrentLine(itemEvent.Row - 1);
                                // An empty code skips the open. Unlike the document number columns
                                // below, a value of "0" is not treated as empty here and would be
                                // passed through as a key.
                                if (string.IsNullOrEmpty(maintainableItem.EffectiveMeters.U_PhysicalMICode))
                                    return;
                                // Opens a form of the same type this handler is bound to, so
                                // following this link leads to another maintainable item form.
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", maintainableItem.EffectiveMeters.U_PhysicalMICode, ObjectTypes.ptMainItem);
                                break;
                            // The reading document number on the meter line leads to a meter
                            // reading document rather than to master data.
                            case "ReadDocNo":
                                // Same load-and-position steps as above; only the field read and
                                // the form opened differ.
                                IMaintainableItem ikMainItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)ikMainItem).LoadFromForm(oForm);
                                ((IUDOChildBean)ikMainItem.EffectiveMeters).SetCurrentLine(itemEvent.Row - 1);
                                // Both an empty string and the literal "0" count as "no document".
                                // For example, U_ReadingDocNo = "0" returns without opening
                                // anything, while "15" opens meter reading document 15.
                                if (string.IsNullOrEmpty(ikMainItem.EffectiveMeters.U_ReadingDocNo) || ikMainItem.EffectiveMeters.U_ReadingDocNo == "0")
                                    return;
                                // Document numbers go through OpenDocumentForm, while the code
                                // columns in this method go through OpenMasterDataForm. Each call
                                // also carries the object type of the record the key belongs to.
                                FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", ikMainItem.EffectiveMeters.U_ReadingDocNo, ObjectTypes.ptMeterReading);
                                break;
                            // The maintenance order number on the meter line opens a maintenance
                            // order document.
                            case "MainOrdNo":
                                IMaintainableItem maintainableItem3 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem3).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem3.EffectiveMeters).SetCurrentLine(itemEvent.Row - 1);
                                // Same rule as the reading document column: empty or "0" means no
                                // linked order, so the method returns before any form is opened.
                                if (string.IsNullOrEmpty(maintainableItem3.EffectiveMeters.U_MaintenanceOrder) || maintainableItem3.EffectiveMeters.U_MaintenanceOrder == "0")
                                    return;
                                // The order number is passed as the document key together with the
                                // maintenance order object type.
                                FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", maintainableItem3.EffectiveMeters.U_MaintenanceOrder, ObjectTypes.ptMaintenanceOrder);
                                break;
                        }
                        // Leaves the MIT1 switch section. C# does not allow falling through into
                        // the next matrix case, so each outer section ends with a break.
                        break;
                    // Point lines: the type, class and category columns load fixed lookup forms,
                    // while the code columns open master data records keyed by their value.
                    case "DORBEFEN_MIT4":
                        // Each branch below positions the Points collection, not EffectiveMeters,
                        // on the clicked line.
                        switch (itemEvent.ColUID)
                        {
                            // A non-empty point type loads the inspection point type form; the
                            // type value itself is not passed in this call.
                            case "PointType":
                                IMaintainableItem maintainableItem6 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem6).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem6.Points).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem6.Points.U_PointType))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_InsPntType").LoadForm();
                                break;
                            // The point class column loads the same Class form type that the
                            // linked item class, aspect class, method class, unit of measure and
                            // condition class columns load.
                            case "PointClass":
                                IMaintainableItem maintainableItem7 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem7).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem7.Points).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem7.Points.U_ClassCode))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                break;
                            // The inspection point code opens the inspection point master form
                            // keyed by that code. MESRWID in MIT6 opens the same form type.
                            case "MESIPCode":
                                IMaintainableItem maintainableItem8 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem8).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem8.Points).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem8.Points.U_MESIPCode))
                                    return;
                                FormOpener.OpenMasterDataForm("MESInspectionPoint", maintainableItem8.Points.U_MESIPCode, ObjectTypes.ptMESInspectionPoint);
                                break;
                            // The linked maintainable item code opens another maintainable item
                            // form, the same way PhsMICode does for meter lines.
                            case "LinkedMI":
                                IMaintainableItem maintainableItem9 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem9).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem9.Points).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem9.Points.U_LinkedMICode))
                                    return;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", maintainableItem9.Points.U_LinkedMICode, ObjectTypes.ptMainItem);
                                break;
                            // The linked item class only gates the load of the Class form; as with
                            // other dispatched forms, the value is not handed over here.
                            case "LinkMIClas":
                                IMaintainableItem maintainableItem10 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem10).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem10.Points).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem10.Points.U_LinkedMIClassCode))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                break;
                            // The linked item category gates the load of the Category form type.
                            case "LinkMICat":
                                IMaintainableItem maintainableItem11 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem11).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem11.Points).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem11.Points.U_LinkedMICategory))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
                                break;
                        }
                        break;
                    // Aspect lines: the first five columns load fixed lookup forms, and the six
                    // template columns open maintenance order template master records keyed by the
                    // line's value.
                    case "DORBEFEN_MIT5":
                        switch (itemEvent.ColUID)
                        {
                            // The Aspect column name also appears in MIT6 and MIT7. Because the
                            // outer switch is on the matrix UID, the same column UID reads a
                            // different child collection in each matrix.
                            case "Aspect":
                                IMaintainableItem maintainableItem12 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem12).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem12.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem12.Aspects.U_Aspect))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_InsAspect").LoadForm();
                                break;
                            case "AspClass":
                                IMaintainableItem maintainableItem13 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem13).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem13.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem13.Aspects.U_AspectClassCode))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                break;
                            // A non-empty method code loads the inspection method form type.
                            case "AspMethod":
                                IMaintainableItem maintainableItem14 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem14).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem14.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem14.Aspects.U_MethodCode))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_InsMethod").LoadForm();
                                break;
                            case "AspMetClas":
                                IMaintainableItem maintainableItem15 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem15).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem15.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem15.Aspects.U_MethodClassCode))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                break;
                            // The unit of measure column loads the same Class form type as the
                            // class columns in this matrix.
                            case "AspUoM":
                                IMaintainableItem maintainableItem16 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem16).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem16.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem16.Aspects.U_Uom))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                break;
                            // The six template columns from here on share one shape. Each reads
                            // its own field of the aspect line and, if it is set, passes that
                            // value as the key of a maintenance order template master form.
                            case "AspMinSWO":
                                IMaintainableItem maintainableItem17 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem17).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem17.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                // These template columns exit with break where the earlier columns
                                // return. Nothing follows the switches except the finally, so both
                                // exits end the method the same way, with the form released.
                                if (string.IsNullOrEmpty(maintainableItem17.Aspects.U_MinStdWO))
                                    break;
                                // The template code becomes the key of the master data form, and
                                // the object type passed is the maintenance order template type.
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem17.Aspects.U_MinStdWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                            case "AspMaxSWO":
                                IMaintainableItem maintainableItem18 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem18).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem18.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem18.Aspects.U_MaxStdWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem18.Aspects.U_MaxStdWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                            case "AspMinPWO":
                                IMaintainableItem maintainableItem19 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem19).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem19.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem19.Aspects.U_MinPrevWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem19.Aspects.U_MinPrevWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                            case "AspMaxPWO":
                                IMaintainableItem maintainableItem20 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem20).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem20.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem20.Aspects.U_MaxPrevWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem20.Aspects.U_MaxPrevWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                            case "AspMinExWO":
                                IMaintainableItem maintainableItem21 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem21).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem21.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem21.Aspects.U_MinExtremeWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem21.Aspects.U_MinExtremeWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                            case "AspMaxExWO":
                                IMaintainableItem maintainableItem22 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem22).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem22.Aspects).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem22.Aspects.U_MaxExtremeWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem22.Aspects.U_MaxExtremeWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                        }
                        break;
                    // Aspect point lines reuse the Aspect, AspMethod, AspUoM and the six template
                    // column UIDs from MIT5, but every branch here positions AspectPoints instead
                    // of Aspects.
                    case "DORBEFEN_MIT6":
                        switch (itemEvent.ColUID)
                        {
                            // The aspect on an aspect point line loads the same Aspect form type
                            // that MIT5 and MIT7 load for their Aspect columns.
                            case "Aspect":
                                IMaintainableItem maintainableItem23 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem23).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem23.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem23.AspectPoints.U_Aspect))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_InsAspect").LoadForm();
                                break;
                            // The point type column behaves like PointType in MIT4 but reads the
                            // aspect point line.
                            case "PointType":
                                IMaintainableItem maintainableItem24 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem24).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem24.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem24.AspectPoints.U_PointType))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_InsPntType").LoadForm();
                                break;
                            // Opens the same inspection point master form type as MESIPCode in
                            // MIT4, keyed here by the aspect point's U_MESRWID value.
                            case "MESRWID":
                                // The name ikMainItem is also declared in the MIT1 switch. Each
                                // inner switch block is its own scope, so the two do not clash.
                                // All sections inside one switch block share a declaration space,
                                // so the other branches give their locals different names.
                                IMaintainableItem ikMainItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)ikMainItem).LoadFromForm(oForm);
                                ((IUDOChildBean)ikMainItem.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(ikMainItem.AspectPoints.U_MESRWID))
                                    return;
                                FormOpener.OpenMasterDataForm("MESInspectionPoint", ikMainItem.AspectPoints.U_MESRWID, ObjectTypes.ptMESInspectionPoint);
                                break;
                            // The method code gates the load of the inspection method form type,
                            // as in MIT5.
                            case "AspMethod":
                                IMaintainableItem maintainableItem25 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem25).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem25.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem25.AspectPoints.U_MethodCode))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_InsMethod").LoadForm();
                                break;
                            // As in MIT5, the unit of measure column dispatches to the Class form
                            // type.
                            case "AspUoM":
                                IMaintainableItem maintainableItem26 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem26).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem26.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem26.AspectPoints.U_Uom))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                break;
                            // The six template columns repeat the MIT5 pattern against the aspect
                            // point line. Each exits with break on an empty value and otherwise
                            // opens a maintenance order template master form keyed by that value.
                            case "AspMinSWO":
                                IMaintainableItem maintainableItem27 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem27).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem27.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                // An empty minimum value breaks out of the switch, which ends the
                                // method through the finally just as a return would.
                                if (string.IsNullOrEmpty(maintainableItem27.AspectPoints.U_MinStdWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem27.AspectPoints.U_MinStdWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                            case "AspMaxSWO":
                                IMaintainableItem maintainableItem28 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem28).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem28.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem28.AspectPoints.U_MaxStdWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem28.AspectPoints.U_MaxStdWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                            case "AspMinPWO":
                                IMaintainableItem maintainableItem29 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem29).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem29.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem29.AspectPoints.U_MinPrevWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem29.AspectPoints.U_MinPrevWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                            case "AspMaxPWO":
                                IMaintainableItem maintainableItem30 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem30).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem30.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem30.AspectPoints.U_MaxPrevWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem30.AspectPoints.U_MaxPrevWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                            case "AspMinExWO":
                                IMaintainableItem maintainableItem31 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem31).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem31.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem31.AspectPoints.U_MinExtremeWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem31.AspectPoints.U_MinExtremeWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                            case "AspMaxExWO":
                                IMaintainableItem maintainableItem32 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem32).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem32.AspectPoints).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem32.AspectPoints.U_MaxExtremeWO))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintainableItem32.AspectPoints.U_MaxExtremeWO, ObjectTypes.ptMaintenanceOrderTemplate);
                                break;
                        }
                        break;
                    // Condition lines: every column here loads a fixed lookup form through the
                    // dispatcher, and none opens a record by key.
                    case "DORBEFEN_MIT7":
                        switch (itemEvent.ColUID)
                        {
                            // The column UID is CondPtType, but the field read is U_PointType of
                            // the Conditions line. A non-empty value loads the inspection point
                            // type form.
                            case "CondPtType":
                                IMaintainableItem maintainableItem33 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem33).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem33.Conditions).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem33.Conditions.U_PointType))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_InsPntType").LoadForm();
                                break;
                            // The aspect on a condition line loads the Aspect form type, as in
                            // MIT5 and MIT6.
                            case "Aspect":
                                IMaintainableItem maintainableItem34 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem34).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem34.Conditions).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem34.Conditions.U_Aspect))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_InsAspect").LoadForm();
                                break;
                            // A non-empty condition value loads the inspection condition form
                            // type; the value is not passed with it.
                            case "Condition":
                                IMaintainableItem maintainableItem35 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem35).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem35.Conditions).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem35.Conditions.U_Condition))
                                    return;
                                FormDispatcher.Dispatch("DORBEFEN_InsCond").LoadForm();
                                break;
                            // The condition class is the one dispatch branch that exits with break
                            // on an empty value. The result is the same as a return, because only
                            // the finally runs afterwards.
                            case "CondClass":
                                IMaintainableItem maintainableItem36 = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMainItem);
                                ((UIUDOBean)maintainableItem36).LoadFromForm(oForm);
                                ((IUDOChildBean)maintainableItem36.Conditions).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(maintainableItem36.Conditions.U_ConditionClass))
                                    break;
                                FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                break;
                        }
                        break;
                }
            }
            finally
            {
                // Runs on every exit: normal completion, either early exit, or an exception. The
                // form's COM reference is released exactly once per event, so oForm must not be
                // used after this point.
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }
    }
}
