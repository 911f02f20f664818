/*
 * Applies a choose-from-list pick on the maintainable item form to the document behind it. For
 * each pick it does the same steps: read the first selected row, load the whole form into a new
 * maintainable item document object, set the header or line field that matches the
 * choose-from-list UID, and write the object back with LoadToForm. An OK-mode form is then
 * switched to update mode. Some branches also call MaintainableItemUITools helpers to reload
 * revisions or adjust control access around that write-back. The form is frozen for the whole
 * update, and the event's COM objects are released in nested finally blocks, innermost first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Types;

using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.Core.DI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using Factory = CylaLia.ProcessForce.API.Core.Factory;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    partial class MaintainableItemEventHandler: CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// Runs after the choose-from-list dialog closes. It reads only row 0 of the selected
        /// objects, so when several rows are chosen only the first is applied. Every exit path
        /// passes through the finally blocks below: the early returns, a branch's break, an unknown
        /// UID, or an exception. So the form is always unfrozen and the event objects released.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref  CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // SelectedObjects is the DataTable of chosen rows. It is checked for null before
                // anything reads from it.
                var cflEvent = itemEvent.CFL_Event; var cflDT = cflEvent.SelectedObjects;
                try
                {
                    // In find mode the handler returns before building the document, so a pick
                    // changes only what the dialog itself put on the form.
                    if (form.Mode == BoFormMode.fm_FIND_MODE || cflDT == null)
                        return;

                    var cflRows = cflDT.Rows;
                    try
                    {
                        // An empty selection ends the handler here. The rows object is still
                        // released by the finally block that owns it.
                        if (cflRows.Count == 0)
                            return;

                        try
                        {

                            // Freezing stops the form from repainting on each control change made
                            // by LoadToForm and the helper calls. The matching Freeze(false) is in
                            // a finally block, so an exception cannot leave the form frozen.
                            form.Freeze(true);
                            // A new document object is created on every event and filled from the
                            // current form contents. The branches below therefore change the
                            // values the user sees, not a stored record, and LoadToForm later
                            // writes all of them back.
                            CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem mainItemUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MAINIT);
                            mainItemUDO.LoadFromForm(form, true);

                            // Each case matches one choose-from-list UID on the form. A UID with
                            // no case leaves the document unchanged and skips LoadToForm, so the
                            // form is not rewritten.
                            var chooseFromListUID = cflEvent.ChooseFromListUID;
                            switch (chooseFromListUID)
                            {
                                case "CFLClasses":

                                    // Class codes come from the "Code" column of the first
                                    // selected row. An empty code breaks out without touching the
                                    // document.
                                    var miClassUID = cflDT.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(miClassUID))
                                        break;

                                    // If the chosen code equals the current one, the field is
                                    // cleared first and then set again. The setter therefore runs
                                    // with an empty value before it gets the same code back. If
                                    // the code differs, only the second assignment happens. Every
                                    // branch below follows this pattern.
                                    if (mainItemUDO.U_MIClass == miClassUID)
                                        mainItemUDO.U_MIClass = "";
                                    mainItemUDO.U_MIClass = miClassUID;

                                    // The category is emptied after every class pick, even when
                                    // the same class is picked again.
                                    mainItemUDO.U_MICategory = "";

                                    // LoadToForm writes the whole document back to the form, not
                                    // only the changed field.
                                    mainItemUDO.LoadToForm(form);

                                    // Only OK mode is changed to update mode. Add and update mode
                                    // stay as they are, so a new record keeps its add mode.
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                                // Works like the class branch, except that no other field is
                                // cleared.
                                case "CFLCategories":
                                    var miCatUID = cflDT.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(miCatUID))
                                        break;
                                    if (mainItemUDO.U_MICategory == miCatUID)
                                        mainItemUDO.U_MICategory = "";
                                    mainItemUDO.U_MICategory = miCatUID;

                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                                case "CFLResources":
                                    // The resources list supplies its code in the "U_RscCode"
                                    // column, not "Code".
                                    var rscCode = cflDT.GetValue("U_RscCode", 0).ToString();
                                    if (String.IsNullOrEmpty(rscCode))
                                        break;

                                    if (mainItemUDO.U_ResourceCode == rscCode)
                                        mainItemUDO.U_ResourceCode = "";

                                    mainItemUDO.U_ResourceCode = rscCode;
                                    // The meter characteristic controls are set from the document
                                    // after the resource code is assigned and before the form is
                                    // rewritten.
                                    MaintainableItemUITools.SetMeterCharacteristicControls(form, mainItemUDO);
                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    // Control access for assigned objects is recalculated after
                                    // the mode change, using the updated document.
                                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, mainItemUDO);
                                    break;
                                case "CFLItems":

                                    // The items list supplies "ItemCode".
                                    var itemCode = cflDT.GetValue("ItemCode", 0).ToString();
                                    if (String.IsNullOrEmpty(itemCode))
                                        break;
                                    if (mainItemUDO.U_ItemCode == itemCode)
                                        mainItemUDO.U_ItemCode = "";
                                    mainItemUDO.U_ItemCode = itemCode;
                                    // Revisions are loaded for the new item code before the meter
                                    // controls are set and the form is rewritten. The helper is
                                    // given the code itself, not the document.
                                    MaintainableItemUITools.LoadItemRevisions(form, mainItemUDO.U_ItemCode);
                                    MaintainableItemUITools.SetMeterCharacteristicControls(form, mainItemUDO);

                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, mainItemUDO);
                                    break;
                                case "CFLEquipmentCards":

                                    // The column for the equipment card serial number comes from
                                    // MaintainableItemTools.GetEquipmentCardSerialNumberFieldName,
                                    // called with an empty string, rather than from a fixed column
                                    // name.
                                    string equipmentSerialNumberFieldName = MaintainableItemTools.GetEquipmentCardSerialNumberFieldName("");
                                    var cardSN = cflDT.GetValue(equipmentSerialNumberFieldName, 0).ToString();
                                    if (String.IsNullOrEmpty(cardSN))
                                        break;
                                    if (mainItemUDO.U_EquipmentCard == cardSN)
                                        mainItemUDO.U_EquipmentCard = "";

                                    mainItemUDO.U_EquipmentCard = cardSN;

                                    // Equipment card picks call no control helpers; only the field
                                    // and the form mode change.
                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                    break;
                                case "CFLFixedAssets":
                                    // Fixed asset picks also read the "ItemCode" column of the
                                    // selected row.
                                    var assetCode = cflDT.GetValue("ItemCode", 0).ToString();
                                    if (String.IsNullOrEmpty(assetCode))
                                        break;

                                    if (mainItemUDO.U_FixedAssetNo == assetCode)
                                        mainItemUDO.U_FixedAssetNo = "";

                                    mainItemUDO.U_FixedAssetNo = assetCode;
                                    // Like the resource and item branches, this one sets meter
                                    // controls before LoadToForm and assigned-object access after
                                    // the mode change.
                                    MaintainableItemUITools.SetMeterCharacteristicControls(form, mainItemUDO);
                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, mainItemUDO);
                                    break;
                                case "CFL_DetFixedAssetNo":
                                    // This header field is set from the "ItemCode" column too, but
                                    // no control helpers are called afterwards.
                                    var detailsAssetCode = cflDT.GetValue("ItemCode", 0).ToString();
                                    if (String.IsNullOrEmpty(detailsAssetCode))
                                        break;

                                    if (mainItemUDO.U_DetailsFixAsset == detailsAssetCode)
                                        mainItemUDO.U_DetailsFixAsset = "";

                                    mainItemUDO.U_DetailsFixAsset = detailsAssetCode;
                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                                case "CFLEMTypes":
                                    var emTypeCode = cflDT.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(emTypeCode))
                                        break;
                                    mainItemUDO.EffectiveMeters.SetCurrentLine(itemEvent.Row - 1);
                                    if (mainItemUDO.EffectiveMeters.U_EMType == emTypeCode)
                                        mainItemUDO.EffectiveMeters.U_EMType = "";
                                    mainItemUDO.EffectiveMeters.U_EMType = emTypeCode;
                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                    // After the form is rewritten, the entry type access in the
                                    // effective meters matrix is recalculated from the document.
                                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, mainItemUDO);
                                    break;
                                // Both reading document lists share this branch and write to the
                                // same line field.
                                case "CFLReadingDocumentsMO":
                                case "CFLReadingDocumentsMR":

                                    // The "DocEntry" value is stored as text in U_ReadingDocNo.
                                    var docEntry = cflDT.GetValue("DocEntry", 0).ToString();
                                    if (String.IsNullOrEmpty(docEntry))
                                        break;
                                    mainItemUDO.EffectiveMeters.SetCurrentLine(itemEvent.Row - 1);
                                    // U_ReadingDocNo is read and written through the
                                    // EffectiveMeter cast of the effective meters collection,
                                    // after the current line has been set.
                                    var effectiveMeter = (mainItemUDO.EffectiveMeters as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.EffectiveMeter);
                                    if (effectiveMeter.U_ReadingDocNo == docEntry)
                                        effectiveMeter.U_ReadingDocNo = "";
                                    effectiveMeter.U_ReadingDocNo = docEntry;

                                    //Update form
                                    mainItemUDO.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                                case "CFLPointClasses":
                                    // The point lines collection is taken before the code is
                                    // checked, and its current line is moved only when the code is
                                    // not empty.
                                    var pointList = mainItemUDO.Points;
                                    var pointClassUID = cflDT.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(pointClassUID))
                                        break;
                                    pointList.SetCurrentLine(itemEvent.Row - 1);
                                    if (pointList.U_ClassCode == pointClassUID)
                                        pointList.U_ClassCode = "";
                                    pointList.U_ClassCode = pointClassUID;
                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                                case "CFLPointLinkedMIClasses":
                                    var pointList1 = mainItemUDO.Points;
                                    var pointLinkedCatUID = cflDT.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(pointLinkedCatUID))
                                        break;
                                    pointList1.SetCurrentLine(itemEvent.Row - 1);
                                    // Uses the same compare-clear-set pattern on the linked class
                                    // field of the current point line.
                                    if (pointList1.U_LinkedMIClassCode == pointLinkedCatUID)
                                        pointList1.U_LinkedMIClassCode = "";
                                    pointList1.U_LinkedMIClassCode = pointLinkedCatUID;
                                    // Changing the linked class also empties the linked category
                                    // and linked code on that point line. This happens even when
                                    // the same class is chosen again.
                                    pointList1.U_LinkedMICategory = "";
                                    pointList1.U_LinkedMICode = "";
                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                                case "CFLPointLinkedMICategories":
                                    var pointList2 = mainItemUDO.Points;
                                    var pointLinkedClassUID = cflDT.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(pointLinkedClassUID))
                                        break;
                                    pointList2.SetCurrentLine(itemEvent.Row - 1);
                                    if (pointList2.U_LinkedMICategory == pointLinkedClassUID)
                                        pointList2.U_LinkedMICategory = "";
                                    // Only the linked category is replaced. Unlike the linked
                                    // class branch, the linked code on the line is left as it is.
                                    pointList2.U_LinkedMICategory = pointLinkedClassUID;

                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                                #region Aspect choose from list
                                case "CFLAspectClasses":
                                    var aspectList = mainItemUDO.Aspects;
                                    var aspectUID = cflDT.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(aspectUID))
                                        break;
                                    // The aspect line is chosen from the event row before any
                                    // aspect field is compared.
                                    aspectList.SetCurrentLine(itemEvent.Row - 1);

                                    if (aspectList.U_AspectClassCode == aspectUID)
                                        aspectList.U_AspectClassCode = "";
                                    aspectList.U_AspectClassCode = aspectUID;
                                    // A new aspect class empties the aspect and its description on
                                    // that line. The description is reached through the Aspect
                                    // cast of the collection.
                                    aspectList.U_Aspect = "";
                                    (aspectList as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.Aspect).U_AspectDescription = "";

                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                                #endregion Aspect choose from list
                                #region AspectMethod choose from list
                                case "CFLAspectMethodsClasses":
                                    var aspectMethodList = mainItemUDO.Aspects;
                                    var aspectMethodUID = cflDT.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(aspectMethodUID))
                                        break;
                                    // The method class pick uses the same aspect lines collection
                                    // as the aspect class pick, positioned on the event row.
                                    aspectMethodList.SetCurrentLine(itemEvent.Row - 1);

                                    if (aspectMethodList.U_MethodClassCode == aspectMethodUID)
                                        aspectMethodList.U_MethodClassCode = "";
                                    aspectMethodList.U_MethodClassCode = aspectMethodUID;
                                    // The method code and method description on the line are
                                    // emptied whenever a method class is applied.
                                    aspectMethodList.U_MethodCode = "";
                                    (aspectMethodList as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.Aspect).U_MethodDescription = "";
                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                                #endregion AspectMethod choose from list
                                #region Condition Choose from List
                                case "CFLCondConditionClasses":
                                    var conditionList = mainItemUDO.Conditions;
                                    var conditionUID = cflDT.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(conditionUID))
                                        break;
                                    conditionList.SetCurrentLine(itemEvent.Row - 1);
                                    // Condition fields are read and written through the Condition
                                    // cast of the conditions collection. The cast is taken after
                                    // SetCurrentLine, so it works on the selected line.
                                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.Condition condition = (mainItemUDO.Conditions as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.Condition);

                                    if (condition.U_ConditionClass == conditionUID)
                                        condition.U_ConditionClass = "";
                                    condition.U_ConditionClass = conditionUID;
                                    // Choosing a condition class empties the condition and its
                                    // description on that line.
                                    condition.U_Condition = "";
                                    condition.U_ConditionDescription = "";
                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                                #endregion Condition Choose from List
                                #region Condition Type Choose from List
                                case "CFLCondPointTypes":
                                    var conditionList1 = mainItemUDO.Conditions;
                                    var extPointTypeUID = cflDT.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(extPointTypeUID))
                                        break;
                                    conditionList1.SetCurrentLine(itemEvent.Row - 1);
                                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.Condition condition1 = (mainItemUDO.Conditions as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.Condition);

                                    // A point type pick clears no other condition fields.
                                    if (condition1.U_PointType == extPointTypeUID)
                                        condition1.U_PointType = "";
                                    condition1.U_PointType = extPointTypeUID;
                                    mainItemUDO.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                    break;
                                    #endregion Condition Type Choose from List
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    finally
                    {
                        // The rows object was the last one taken, so it is the first released.
                        // That happens before the data table it came from is released.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflRows);
                    }
                }
                finally
                {
                    // The data table, the event's choose-from-list object and the form are
                    // released here in that order. This runs on every exit, including the
                    // find-mode and null returns, so each of these references must not be used
                    // after this point.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflDT);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflEvent);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                // The exception is rethrown with its original stack trace, so callers see it as if
                // it had not been caught.
                throw;
            }
        }
    }
}
