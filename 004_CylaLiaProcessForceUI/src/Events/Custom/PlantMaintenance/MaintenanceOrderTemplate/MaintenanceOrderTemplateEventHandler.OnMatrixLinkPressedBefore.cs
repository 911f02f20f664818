/*
 * Handles a press on a link arrow in one of the maintenance order template form's matrices by
 * opening the record that the clicked cell refers to. The outer switch picks the matrix by item ID
 * and the inner switch picks the column. Most branches build a fresh template document, load it
 * from the form, move the matching line collection to the clicked row and read one field from it.
 * The route task and route checklist branches, and the checklist phase column, read the form's
 * data tables instead. A form opens only when the value read is non-empty, and an unmatched matrix
 * or column does nothing; the form's COM object is released afterwards in every case.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_MainOrdTmp")]
    partial class MaintenanceOrderTemplateEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the link press is handled, so any form opened here appears in response to
        /// the same click. FormUID is not read; the form comes from the event instead.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(String FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // The form is taken once and shared by every branch. The finally block releases it, so
            // no branch may keep a reference to it after this method returns.
            var form = itemEvent.CurrentForm;
            // There is no catch, so an exception thrown by a loader or opener still propagates to
            // the caller, but only after the form is released.
            try
            {
                // The item ID selects the matrix that was clicked. Each matrix maps to one line
                // collection of the template document or to one data table, and the column ID then
                // picks which field of that line to follow.
                switch (itemEvent.ItemUID)
                {
                    // This is the task matrix. Its rows are read by position, so the clicked row
                    // minus one is used directly as the line index.
                    case "DORBEFEN_MOT1":
                        switch (itemEvent.ColUID)
                        {
                            case "TaskCode":
                                // A new, empty document object is created with an empty key and
                                // filled from the form on the next line. It is built from the
                                // form's current contents, so values not yet saved are what get
                                // followed.
                                IMaintenanceOrderTemplate taskCode = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                taskCode.LoadFromForm(form);
                                taskCode.Tasks.SetCurrentLine(itemEvent.Row - 1);
                                // An empty task code means the cell has nothing to link to, so the
                                // click is ignored rather than opening an empty record.
                                if(!string.IsNullOrEmpty(taskCode.Tasks.U_TaskCode))
                                {
                                    // The task master form opens keyed by the code read from the
                                    // selected task line.
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_Task", taskCode.Tasks.U_TaskCode, ObjectTypes.UDO_F_DORBEFEN_Task_D);
                                }
                                break;

                            // This branch mirrors the task code branch but follows the trade field
                            // of the same line to the trade master form.
                            case "Trade":
                                IMaintenanceOrderTemplate trade = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                trade.LoadFromForm(form);
                                trade.Tasks.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(trade.Tasks.U_Trade))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_Trade", trade.Tasks.U_Trade, ObjectTypes.UDO_F_DORBEFEN_Trade_D);
                                }
                                break;
                        }
                        break;
                    // This is the checklist matrix. Apart from the phase column, its branches do
                    // not subtract one from the row but pass it through a helper, and the helper's
                    // result is used directly as the line index of the checklists collection.
                    case "CheckMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "CheckCode":

                                IMaintenanceOrderTemplate templateCheck = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                templateCheck.LoadFromForm(form);
                                // The line index here comes from the helper, so a displayed row
                                // and its stored line can differ in number. Subtracting one would
                                // select the wrong line in that case.
                                templateCheck.Checklists
                                    .SetCurrentLine(MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(form, itemEvent.Row));

                                if (!string.IsNullOrEmpty(templateCheck.Checklists.U_CheckCode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", templateCheck.Checklists.U_CheckCode, ObjectTypes.UDO_F_DORBEFEN_TempCheck_D);
                                }
                                break;
                            case "MeterType":
                                IMaintenanceOrderTemplate meterType = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                meterType.LoadFromForm(form);

                                meterType.Checklists
                                    .SetCurrentLine(MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(form, itemEvent.Row));

                                // Only whether the meter type is set is checked. The form
                                // dispatched next is loaded without the value being passed to it.
                                if (!string.IsNullOrEmpty(meterType.Checklists.U_MeterType))
                                {
                                    // The form is dispatched by its identifier and loaded with no
                                    // key, unlike the master data openers used elsewhere in this
                                    // method.
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();

                                }
                                break;
                            case "Findings":
                                IMaintenanceOrderTemplate findings = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                findings.LoadFromForm(form);
                                findings.Checklists
                                    .SetCurrentLine(MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(form, itemEvent.Row));

                                // This branch follows the same pattern as meter type: a non-empty
                                // findings value only gates the load of the findings form, and the
                                // value itself is not handed on.
                                if (!string.IsNullOrEmpty(findings.Checklists.U_Findings))
                                {
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();

                                }
                                break;
                            case "PhsMICode":
                                // This column is read from the form's data table named
                                // "Checklist", not from the document, and the row minus one is
                                // used as the data table index rather than the helper's line
                                // number.
                                String itemCode = GetDataTableValue(form, "Checklist", "PhsMICode", itemEvent.Row - 1);

                                if (!string.IsNullOrEmpty(itemCode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", itemCode, ObjectTypes.UDO_F_DORBEFEN_MainItem_D);
                                }
                                break;
                            case "MICode":
                                IMaintenanceOrderTemplate mainItem = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                mainItem.LoadFromForm(form);
                                mainItem.Checklists
                                    .SetCurrentLine(MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(form, itemEvent.Row));

                                if (!string.IsNullOrEmpty(mainItem.Checklists.U_MICode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", mainItem.Checklists.U_MICode, ObjectTypes.UDO_F_DORBEFEN_MainItem_D);
                                }
                                break;
                            // This branch opens another maintenance order template, the one named
                            // in the checklist line, in the same kind of form as the current one.
                            case "TemplateMO":
                                IMaintenanceOrderTemplate templateMO = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                templateMO.LoadFromForm(form);
                                templateMO.Checklists
                                    .SetCurrentLine(MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(form, itemEvent.Row));

                                if (!string.IsNullOrEmpty(templateMO.Checklists.U_TemplateMO))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", templateMO.Checklists.U_TemplateMO, ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);

                                }
                                break;
                        }
                        break;
                    // Four matrices share one set of column branches. Inside each column branch a
                    // second switch on the same item ID picks which line collection to position,
                    // so the field reading after it is written only once.
                    case "DORBEFEN_MOT3":
                    case "DORBEFEN_MOT4":
                    case "CurrMat":
                    case "CurrTools":
                        switch (itemEvent.ColUID)
                        {
                            // The revision code column does not read a revision field. It takes
                            // the line's item code, looks up the matching item details record and
                            // opens that.
                            case "RevCode":
                                IMaintenanceOrderTemplate revCode = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                revCode.LoadFromForm(form);

                                String itemCodeTmp = "";
                                // The variable is declared dynamic so that it can hold any of the
                                // four collection types. Its U_ItemCode is then resolved at run
                                // time, so any collection assigned here must expose that property
                                // or the access throws.
                                dynamic template = null;

                                // This is the same item ID as the outer switch, which has already
                                // limited it to these four values, so exactly one case assigns the
                                // variable and it is never null when read below.
                                switch (itemEvent.ItemUID)
                                {
                                    case "DORBEFEN_MOT3":
                                        // The material and tool matrices use row minus one as the
                                        // line index, while the route matrices below translate the
                                        // row through a helper.
                                        revCode.Materials.SetCurrentLine(itemEvent.Row - 1);
                                        template = revCode.Materials;
                                        break;

                                    case "DORBEFEN_MOT4":
                                        revCode.Tools.SetCurrentLine(itemEvent.Row - 1);
                                        template = revCode.Tools;
                                        break;

                                    case "CurrMat":
                                        // The route materials line comes from the helper for the
                                        // clicked row; its result is passed straight to
                                        // SetCurrentLine.
                                        revCode.RouteMaterials
                                            .SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteMaterialsUdoRowNum(form, itemEvent.Row));
                                        template = revCode.RouteMaterials;
                                        break;

                                    case "CurrTools":
                                        revCode.RouteTools
                                            .SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteToolsUdoRowNum(form, itemEvent.Row));
                                        template = revCode.RouteTools;
                                        break;
                                }

                                // The item code is copied only when it is non-empty, so
                                // itemCodeTmp stays an empty string otherwise and the next check
                                // skips the lookup.
                                if (!string.IsNullOrEmpty(template.U_ItemCode))
                                {
                                    itemCodeTmp = template.U_ItemCode;
                                }

                                if (!string.IsNullOrEmpty(itemCodeTmp))
                                {
                                    // The item code is converted into the ID that the item details
                                    // form is keyed by. If no ID is found, nothing opens.
                                    String itemDetailsId = PlantMaintenanceTools.GetItemDetailsId(itemCodeTmp);

                                    if (!string.IsNullOrEmpty(itemDetailsId))
                                    {
                                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetailsId, ObjectTypes.oItemDetail);
                                    }
                                }
                                break;

                            // This branch positions the same four collections as the revision code
                            // branch, but reads the main item code and opens the main item master
                            // form.
                            case "MICode":
                                IMaintenanceOrderTemplate mainCode = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                mainCode.LoadFromForm(form);
                                String mainItemCodeTmp = "";
                                dynamic mainTemplate = null;

                                switch (itemEvent.ItemUID)
                                {
                                    case "DORBEFEN_MOT3":
                                        mainCode.Materials.SetCurrentLine(itemEvent.Row - 1);
                                        mainTemplate = mainCode.Materials;
                                        break;

                                    case "DORBEFEN_MOT4":
                                        mainCode.Tools.SetCurrentLine(itemEvent.Row - 1);
                                        mainTemplate = mainCode.Tools;
                                        break;

                                    case "CurrMat":
                                        mainCode.RouteMaterials
                                            .SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteMaterialsUdoRowNum(form, itemEvent.Row));
                                        mainTemplate = mainCode.RouteMaterials;
                                        break;

                                    case "CurrTools":
                                        mainCode.RouteTools
                                            .SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteToolsUdoRowNum(form, itemEvent.Row));
                                        mainTemplate = mainCode.RouteTools;
                                        break;
                                }

                                // The dynamic access requires U_MICode on each of the four
                                // collection types that can be assigned above.
                                if (!string.IsNullOrEmpty(mainTemplate.U_MICode))
                                {
                                    mainItemCodeTmp = mainTemplate.U_MICode;
                                }

                                if (!string.IsNullOrEmpty(mainItemCodeTmp))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", mainItemCodeTmp, ObjectTypes.UDO_F_DORBEFEN_MainItem_D);
                                }
                                break;

                            // An equipment card is found from two values of the line, its item
                            // code and its equipment card field, and both must be set before any
                            // lookup is made.
                            case "EQCard":
                                IMaintenanceOrderTemplate equipmentCard = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                equipmentCard.LoadFromForm(form);

                                String itemCode = "";
                                String serialNo = "";
                                // The variable is dynamic for the same reason as in the branches
                                // above: U_ItemCode and U_EquipmentCard are resolved at run time
                                // on whichever collection was selected.
                                dynamic equipment = null;

                                switch (itemEvent.ItemUID)
                                {
                                    case "DORBEFEN_MOT3":
                                        equipmentCard.Materials
                                            .SetCurrentLine(itemEvent.Row - 1);
                                        equipment = equipmentCard.Materials;
                                        break;
                                    case "DORBEFEN_MOT4":
                                        equipmentCard.Tools
                                            .SetCurrentLine(itemEvent.Row - 1);
                                        equipment = equipmentCard.Tools;

                                        break;

                                    case "CurrMat":
                                        equipmentCard.RouteMaterials
                                            .SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteMaterialsUdoRowNum(form, itemEvent.Row));
                                        equipment = equipmentCard.RouteMaterials;
                                        break;

                                    case "CurrTools":
                                        equipmentCard.RouteTools
                                            .SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteToolsUdoRowNum(form, itemEvent.Row));
                                        equipment = equipmentCard.RouteTools;
                                        break;

                                }
                                if (!string.IsNullOrEmpty(equipment.U_ItemCode))
                                {
                                    itemCode = equipment.U_ItemCode;
                                }

                                // The line's equipment card field is treated as the serial number
                                // in the lookup below.
                                if (!string.IsNullOrEmpty(equipment.U_EquipmentCard))
                                {
                                    serialNo = equipment.U_EquipmentCard;
                                }

                                // If a line has an item code but an empty equipment card field,
                                // for example, nothing is looked up and the click is ignored.
                                if (!string.IsNullOrEmpty(itemCode) && !string.IsNullOrEmpty(serialNo))
                                {
                                    // The lookup is given an empty first argument plus the item
                                    // code and serial number. An empty result leaves the click
                                    // without effect.
                                    String id = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
                                        .MaintainableItemTools.GetEquipmentCardId(String.Empty, itemCode, serialNo);

                                    if (!string.IsNullOrEmpty(id))
                                    {
                                        // This opens the application's install base form directly
                                        // by the found ID, rather than through the master data
                                        // opener used in the other branches.
                                        Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_InstallBase, "", id);
                                    }
                                }
                                break;
                        }
                        break;
                    // This is the route templates matrix, which is read by position like the task
                    // matrix: row minus one is the line index.
                    case "DORBEFEN_MOT6":
                        switch (itemEvent.ColUID)
                        {
                            case "TempCode":
                                IMaintenanceOrderTemplate templateCode = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                templateCode.LoadFromForm(form);
                                // The template code names another maintenance order template,
                                // which opens in a form of the same type as this one.
                                templateCode.RouteTemplates.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(templateCode.RouteTemplates.U_TemplateCode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp",
                                        templateCode.RouteTemplates.U_TemplateCode,
                                        ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                }
                                break;
                            case "MICode":
                                IMaintenanceOrderTemplate mainCode = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D);
                                mainCode.LoadFromForm(form);
                                mainCode.RouteTemplates.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(mainCode.RouteTemplates.U_MICode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem",
                                        mainCode.RouteTemplates.U_MICode,
                                        ObjectTypes.UDO_F_DORBEFEN_MainItem_D);
                                }
                                break;
                        }
                        break;
                    // The route task and route check matrices are not read through the document.
                    // Their values come from the named data tables at row minus one, so these
                    // tables must hold the rows in the order the matrix shows them.
                    case "RouteTasks":
                        switch (itemEvent.ColUID)
                        {
                            case "TaskCode":
                                // Row 1 reads data table row 0, and an empty cell returns an empty
                                // string, which the check on the next line turns into no action.
                                String taskCode = GetDataTableValue(form, "RouteTasks", "TaskCode", itemEvent.Row - 1);

                                if (!string.IsNullOrEmpty(taskCode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_Task", taskCode, ObjectTypes.UDO_F_DORBEFEN_Task_D);
                                }
                                break;
                            case "Trade":
                                String trade = GetDataTableValue(form, "RouteTasks", "Trade", itemEvent.Row - 1);

                                if (!string.IsNullOrEmpty(trade))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_Trade", trade, ObjectTypes.UDO_F_DORBEFEN_Trade_D);
                                }
                                break;
                        }
                        break;
                    // These branches match the checklist matrix columns but take their values from
                    // the "RouteCheck" data table, so no document is built here.
                    case "RouteCheck":
                        switch (itemEvent.ColUID)
                        {
                            case "CheckCode":
                                String checkCode = GetDataTableValue(form, "RouteCheck", "CheckCode", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(checkCode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", checkCode, ObjectTypes.UDO_F_DORBEFEN_TempCheck_D);
                                }
                                break;
                            case "MeterType":
                                String meterType = GetDataTableValue(form, "RouteCheck", "MeterType", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(meterType))
                                {
                                    // As in the checklist matrix, the meter type value only gates
                                    // the load; the form is dispatched without it.
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                                }
                                break;
                            case "Findings":
                                String findings = GetDataTableValue(form, "RouteCheck", "Findings", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(findings))
                                {
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
                                }
                                break;
                            case "MICode":
                                String mainItemCode = GetDataTableValue(form, "RouteCheck", "MICode", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(mainItemCode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", mainItemCode, ObjectTypes.UDO_F_DORBEFEN_MainItem_D);
                                }
                                break;
                            case "PhsMICode":
                                String phsMICode = GetDataTableValue(form, "RouteCheck", "PhsMICode", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(phsMICode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", phsMICode, ObjectTypes.UDO_F_DORBEFEN_MainItem_D);
                                }
                                break;
                        }
                        break;
                }
            }
            finally
            {
                // The release runs on every path, including unmatched columns and exceptions, so
                // the form object must not be used by anything after this method returns.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
