/*
 * Handles link-arrow clicks in the grids of a maintenance order template form, running before the
 * default handling, and opens the record that the clicked cell points to: a master-data form, an
 * equipment card, or a lookup form. For most grids it builds a template document from the form,
 * moves the matching child collection to the clicked row and reads the field from there. For the
 * route task and route checklist grids, and the checklist PhsMICode column, it reads the value
 * straight from a form data table instead. An empty value opens nothing, and the form reference
 * from the event is released as a COM object once the handler ends, whichever branch ran.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Enumerators;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    internal class MaintenanceOrderTemplateEventHandler : ApplicationItemEvent
    {
        #region Events handlers

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The form comes from the event and is released in the finally block below, so it must
            // not be used after this method returns.
            Form capplicationForm = itemEvent.CurrentForm;
            // The try/finally releases the COM form even when a lookup or form opening throws, and
            // on the early returns further down.
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "DORBEFEN_MOT1":
                        switch (itemEvent.ColUID)
                        {
                            case "TaskCode":
                                // Each case builds a fresh template document and fills it from the
                                // open form, so the values read are the ones the form currently
                                // holds rather than a stored record.
                                IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                udo.Tasks.SetCurrentLine(itemEvent.Row - 1);
                                // A blank task code means the row has nothing to open, so the
                                // click is ignored.
                                if (!string.IsNullOrEmpty(udo.Tasks.U_TaskCode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Task", udo.Tasks.U_TaskCode, ObjectTypes.DORBEFEN_OTSK);
                                break;

                            case "Trade":
                                // udo was declared in the TaskCode case; C# scopes a variable
                                // declared in a switch section to the whole switch block, so later
                                // cases assign it without declaring it again.
                                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                udo.Tasks.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(udo.Tasks.U_Trade))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Trade", udo.Tasks.U_Trade, ObjectTypes.DORBEFEN_OTRD);
                                break;
                        }
                        break;
                    // The checklist grid does not use Row - 1 for the document line; it passes the
                    // raw 1-based row to GetCheckListUdoRowNum, which returns the line to select.
                    case "CheckMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "CheckCode":
                                // This declaration serves every later case of this inner switch,
                                // each of which assigns udo before reading it.
                                IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                udo.Checklists.SetCurrentLine(MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(capplicationForm, itemEvent.Row));
                                if (!string.IsNullOrEmpty(udo.Checklists.U_CheckCode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", udo.Checklists.U_CheckCode, ObjectTypes.DORBEFEN_OMAS);
                                break;

                            case "MeterType":
                                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                udo.Checklists.SetCurrentLine(MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(capplicationForm, itemEvent.Row));
                                // The meter type value only decides whether to open the lookup
                                // form; it is not passed to that form.
                                if (!string.IsNullOrEmpty(udo.Checklists.U_MeterType))
                                {
                                    // The form is dispatched by its type string and then loaded;
                                    // no key is handed over, unlike the FormOpener calls.
                                    var form = FormDispatcher.Dispatch("DORBEFEN_EMType");
                                    form.LoadForm();
                                }
                                break;

                            case "Findings":
                                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                udo.Checklists.SetCurrentLine(MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(capplicationForm, itemEvent.Row));
                                if (!string.IsNullOrEmpty(udo.Checklists.U_Findings))
                                {
                                    var form = FormDispatcher.Dispatch("DORBEFEN_InsFind");
                                    form.LoadForm();
                                }
                                break;

                            case "PhsMICode":
                                // Unlike its sibling columns, PhsMICode is read from the
                                // "Checklist" data table at index Row - 1, not from the document
                                // line that the helper would select.
                                string tempName = GetDataTableValue(capplicationForm, "Checklist", "PhsMICode", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(tempName))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", tempName, ObjectTypes.DORBEFEN_OMIA);
                                break;
                            case "MICode":
                                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                udo.Checklists.SetCurrentLine(MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(capplicationForm, itemEvent.Row));
                                if (!string.IsNullOrEmpty(udo.Checklists.U_MICode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", udo.Checklists.U_MICode, ObjectTypes.DORBEFEN_OMIA);
                                break;
                            // A checklist row can point to another maintenance order template,
                            // which opens in the same template form type.
                            case "TemplateMO":
                                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                udo.Checklists.SetCurrentLine(MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(capplicationForm, itemEvent.Row));
                                if (!string.IsNullOrEmpty(udo.Checklists.U_TemplateMO))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", udo.Checklists.U_TemplateMO, ObjectTypes.DORBEFEN_OMOT);
                                break;
                        }
                        break;
                    // These four grids share column handling, and each column case below picks the
                    // matching child collection from ItemUID.
                    case "DORBEFEN_MOT3":
                    case "DORBEFEN_MOT4":
                    case "CurrMat":
                    case "CurrTools":
                        switch (itemEvent.ColUID)
                        {
                            case "RevCode":
                                IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                // itemCode and currentUdoChild are declared here and reused by the
                                // MICode and EQCard cases through switch-block scope.
                                string itemCode = "";
                                // dynamic lets one field read work on whichever of the four
                                // collections gets chosen. The member is resolved at run time, so
                                // a chosen collection without that member would throw at that
                                // read, not at compile time.
                                dynamic currentUdoChild = null;
                                switch (itemEvent.ItemUID)
                                {
                                    case "DORBEFEN_MOT3":
                                        // Materials and Tools lines follow the grid rows directly
                                        // (Row - 1).
                                        udo.Materials.SetCurrentLine(itemEvent.Row - 1);
                                        currentUdoChild = udo.Materials;
                                        break;
                                    case "DORBEFEN_MOT4":
                                        udo.Tools.SetCurrentLine(itemEvent.Row - 1);
                                        currentUdoChild = udo.Tools;
                                        break;
                                    case "CurrMat":
                                        // Route material and route tool rows are mapped through
                                        // their own helpers, each given the raw 1-based row.
                                        udo.RouteMaterials.SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteMaterialsUdoRowNum(capplicationForm, itemEvent.Row));
                                        currentUdoChild = udo.RouteMaterials;
                                        break;
                                    case "CurrTools":
                                        udo.RouteTools.SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteToolsUdoRowNum(capplicationForm, itemEvent.Row));
                                        currentUdoChild = udo.RouteTools;
                                        break;
                                }

                                // The assignment inside the condition runs only if currentUdoChild
                                // is not null, thanks to short-circuit evaluation. The return
                                // leaves the whole method, and the finally block still releases
                                // the form.
                                if (currentUdoChild == null || string.IsNullOrEmpty(itemCode = currentUdoChild.U_ItemCode))
                                    return;

                                // The item code is turned into the key of the item details record;
                                // an empty result means no record was found, and nothing opens.
                                var id = PlantMaintenanceTools.GetItemDetailsId(itemCode);
                                if (string.IsNullOrEmpty(id))
                                    return;
                                // The form is opened with the looked-up id, not with the item code
                                // read from the row.
                                FormOpener.OpenMasterDataForm("DORBEFEN_1", id, ObjectTypes.DORBEFEN_OITM);
                                break;

                            case "MICode":
                                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                itemCode = "";
                                currentUdoChild = null;
                                switch (itemEvent.ItemUID)
                                {
                                    case "DORBEFEN_MOT3":
                                        udo.Materials.SetCurrentLine(itemEvent.Row - 1);
                                        currentUdoChild = udo.Materials;
                                        break;
                                    case "DORBEFEN_MOT4":
                                        udo.Tools.SetCurrentLine(itemEvent.Row - 1);
                                        currentUdoChild = udo.Tools;
                                        break;
                                    case "CurrMat":
                                        udo.RouteMaterials.SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteMaterialsUdoRowNum(capplicationForm, itemEvent.Row));
                                        currentUdoChild = udo.RouteMaterials;
                                        break;
                                    case "CurrTools":
                                        udo.RouteTools.SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteToolsUdoRowNum(capplicationForm, itemEvent.Row));
                                        currentUdoChild = udo.RouteTools;
                                        break;
                                }

                                // Here itemCode holds the row's main item code (U_MICode), not an
                                // item code.
                                if (currentUdoChild == null || string.IsNullOrEmpty(itemCode = currentUdoChild.U_MICode))
                                    return;

                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", itemCode, ObjectTypes.DORBEFEN_OMIA);
                                break;
                            case "EQCard":
                                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                itemCode = "";
                                // Both the item code and the equipment card number are needed,
                                // because GetEquipmentCardId looks up the card by the pair.
                                string equipmentCard = "";
                                currentUdoChild = null;

                                switch (itemEvent.ItemUID)
                                {
                                    case "DORBEFEN_MOT3":
                                        udo.Materials.SetCurrentLine(itemEvent.Row - 1);
                                        currentUdoChild = udo.Materials;
                                        break;

                                    case "DORBEFEN_MOT4":
                                        udo.Tools.SetCurrentLine(itemEvent.Row - 1);
                                        currentUdoChild = udo.Tools;
                                        break;
                                    case "CurrMat":
                                        udo.RouteMaterials.SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteMaterialsUdoRowNum(capplicationForm, itemEvent.Row));
                                        currentUdoChild = udo.RouteMaterials;
                                        break;
                                    case "CurrTools":
                                        udo.RouteTools.SetCurrentLine(MaintenanceOrderTemplateUITools.GetRouteToolsUdoRowNum(capplicationForm, itemEvent.Row));
                                        currentUdoChild = udo.RouteTools;
                                        break;
                                }

                                // Checks run in order: collection selected, then item code, then
                                // equipment card. The first empty one ends the handler, and later
                                // assignments are skipped.
                                if (currentUdoChild == null || string.IsNullOrEmpty(itemCode = currentUdoChild.U_ItemCode) || string.IsNullOrEmpty(equipmentCard = currentUdoChild.U_EquipmentCard))
                                    return;

                                // An empty id means no equipment card matches this item and card
                                // number pair.
                                var value = MaintainableItemUITools.GetEquipmentCardId(itemCode, equipmentCard);
                                if (string.IsNullOrEmpty(value))
                                    return;
                                // The equipment card opens through the SAP Business One built-in
                                // Install Base form by key, not through FormOpener, because it is
                                // a system form and not one of the add-on's master-data forms.
                                ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_InstallBase, "", value);
                                break;
                        }
                        break;

                    // Route template rows map straight to RouteTemplates lines with Row - 1.
                    case "DORBEFEN_MOT6":
                        switch (itemEvent.ColUID)
                        {
                            case "TempCode":
                                IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                // The selected line supplies both the template code and the main
                                // item code used by the two cases here.
                                udo.RouteTemplates.SetCurrentLine(itemEvent.Row - 1);
                                // The template code opens another maintenance order template form.
                                if (!string.IsNullOrEmpty(udo.RouteTemplates.U_TemplateCode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", udo.RouteTemplates.U_TemplateCode, ObjectTypes.DORBEFEN_OMOT);
                                break;

                            case "MICode":
                                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMOT);
                                ((UIUDOBean)udo).LoadFromForm(capplicationForm);
                                udo.RouteTemplates.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(udo.RouteTemplates.U_MICode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", udo.RouteTemplates.U_MICode, ObjectTypes.DORBEFEN_OMIA);
                                break;
                        }
                        break;

                    // Route tasks are read from the "RouteTasks" form data table at index Row - 1,
                    // so no document is built for these columns.
                    case "RouteTasks":
                        switch (itemEvent.ColUID)
                        {
                            case "TaskCode":
                                // The data table column name matches the grid column ID, and an
                                // empty cell opens nothing.
                                string taskCode = GetDataTableValue(capplicationForm, "RouteTasks", "TaskCode", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(taskCode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Task", taskCode, ObjectTypes.DORBEFEN_OTSK);
                                break;

                            case "Trade":
                                // The trade is read from the same data table row and opens in the
                                // trade master-data form when present.
                                string tradeName = GetDataTableValue(capplicationForm, "RouteTasks", "Trade", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(tradeName))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Trade", tradeName, ObjectTypes.DORBEFEN_OTRD);
                                break;
                        }
                        break;

                    // Route checklist values also come from a data table, "RouteCheck", indexed by
                    // Row - 1.
                    case "RouteCheck":
                        switch (itemEvent.ColUID)
                        {
                            case "CheckCode":
                                string checkCode = GetDataTableValue(capplicationForm, "RouteCheck", "CheckCode", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(checkCode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", checkCode, ObjectTypes.DORBEFEN_OMAS);
                                break;

                            case "MeterType":
                                // As in the checklist grid, a non-empty meter type only opens the
                                // lookup form; the value itself is not passed on.
                                if (!string.IsNullOrEmpty(GetDataTableValue(capplicationForm, "RouteCheck", "MeterType", itemEvent.Row - 1)))
                                {
                                    var form = FormDispatcher.Dispatch("DORBEFEN_EMType");
                                    form.LoadForm();
                                }
                                break;

                            case "Findings":
                                // The findings value likewise only gates opening the findings
                                // form.
                                if (!string.IsNullOrEmpty(GetDataTableValue(capplicationForm, "RouteCheck", "Findings", itemEvent.Row - 1)))
                                {
                                    var form = FormDispatcher.Dispatch("DORBEFEN_InsFind");
                                    form.LoadForm();
                                }
                                break;

                            case "MICode":
                                // The main item code from the route checklist row opens the main
                                // item master-data form.
                                string mainItemCode = GetDataTableValue(capplicationForm, "RouteCheck", "MICode", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(mainItemCode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", mainItemCode, ObjectTypes.DORBEFEN_OMIA);
                                break;
                            case "PhsMICode":
                                // PhsMICode opens the same main item form as MICode, keyed by its
                                // own column value.
                                string mainItemCodeR = GetDataTableValue(capplicationForm, "RouteCheck", "PhsMICode", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(mainItemCodeR))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", mainItemCodeR, ObjectTypes.DORBEFEN_OMIA);
                                break;

                        }
                        break;

                }
            }
            finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(capplicationForm); }
        }
        #endregion
    }

}
