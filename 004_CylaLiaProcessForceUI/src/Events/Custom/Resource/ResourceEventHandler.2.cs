/*
 * Handles the choose-from-list "before" event on the resource form registered as
 * "DORBEFEN_Resource", and either narrows or replaces the standard list depending on which list
 * the user opened. Bin lists are filtered to the warehouse returned by GetWhs, or cancelled when
 * HasBins reports false. Property lists exclude properties already used on other rows, and the
 * word-code list is limited to words defined for the current row's property. For linked tools,
 * planning-information fields and warning fields, the standard list is cancelled and the shared
 * static DataSelectorForm is configured and opened instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    internal class ResourceEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Branches on the list's UID. Any UID not matched here falls through without changes, and
        /// only CFL_Event is released.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var CFL_Event = itemEvent.CFL_Event;
            try
            {
                // GetWhs receives true for "DORBEFEN_Bin" and false for "DORBEFEN_RBin", so each
                // bin list reads its own warehouse from the form's data sources. The result is
                // trimmed before it is compared as a WhsCode.
                if (CFL_Event.ChooseFromListUID == "DORBEFEN_Bin" || CFL_Event.ChooseFromListUID == "DORBEFEN_RBin")
                {
                    string Whs = GetWhs(CFL_Event.ChooseFromListUID == "DORBEFEN_Bin", itemEvent.CurrentForm.DataSources.DBDataSources).Trim();
                    if (HasBins(Whs))
                    {
                        // A single EQUAL condition with no relationship, so the list shows only
                        // bins whose WhsCode matches the form's warehouse.
                        var cfls = CylaLia.Core.UI.Tools.ChooseFromListConditionTools.AddConditions(new[] { Whs }, "WhsCode",
                            SAPbouiCOM.BoConditionOperation.co_EQUAL,
                            SAPbouiCOM.BoConditionRelationship.cr_NONE);
                        itemEvent.CurrentForm.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(cfls);
                    }
                    else
                    {
                        // Cancelling the bubble stops the list from opening at all when the
                        // warehouse has no bins.
                        SetBubbleEvent(false);
                    }
                }
                else if (CFL_Event.ChooseFromListUID == "CFL_RSC_PRP1" || CFL_Event.ChooseFromListUID == "CFL_RSC_PRP1_MULTI"
                    || CFL_Event.ChooseFromListUID == "CFL_RSC_PRP2" || CFL_Event.ChooseFromListUID == "CFL_RSC_PRP2_MULTI")
                {
                    var Props = new List<string> { };
                    var form = itemEvent.CurrentForm;
                    var dbds = form.DataSources.DBDataSources.Item("@DORBEFEN_RSC1");
                    // The event row is 1-based while data source rows are 0-based. For example,
                    // row 3 maps to index 2, so the row being edited keeps its own property
                    // selectable.
                    var rowIndex = CFL_Event.Row - 1;
                    for (int rowNum = 0; rowNum < dbds.Size; rowNum++)
                    {
                        if (rowNum != rowIndex)
                            Props.Add(dbds.GetValue("U_PrpCode", rowNum));
                    }

                    // The NOT_EQUAL conditions are joined with AND, so every property code already
                    // entered on another row is excluded. This prevents the same property from
                    // being chosen twice.
                    form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(
                            CylaLia.Core.UI.Tools.ChooseFromListConditionTools.AddConditions(Props.ToArray(), "U_RscPrpCode",
                            SAPbouiCOM.BoConditionOperation.co_NOT_EQUAL,
                            SAPbouiCOM.BoConditionRelationship.cr_AND));
                }

                else if (CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // Builds a resource document from the form's current contents so the property
                    // code on the edited line can be read through the document API instead of the
                    // data sources.
                    var r = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceDocument) as API.Documents.Resource.IResource;
                    var form = itemEvent.CurrentForm;
                    (r as API.Core.UIUDOBean).LoadFromForm(form);
                    (r.Properties as API.Core.IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                    string prpCode = r.Properties.U_PrpCode;

                    var codes = new List<string>();
                    using (var q = API.Queries.Query.TechnologyQueries.GetResourcePropertyWordsCodes("", prpCode))
                    {
                        // Reads exactly RecordCount rows, advancing with MoveNext after each one,
                        // so all word codes for the property are collected.
                        for (int i = 0; i < q.RecordCount; i++)
                        {
                            codes.Add(q.Fields.Item("U_WordCode").Value);
                            q.MoveNext();
                        }
                    }
                    // With no word codes the list is cancelled. The conditions below are still
                    // applied, but the list does not open.
                    if (codes.Count == 0)
                    {
                        SetBubbleEvent(false);
                    }

                    // The EQUAL conditions are joined with OR, so the list shows any word code
                    // defined for the property.
                    form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(
                        CylaLia.Core.UI.Tools.ChooseFromListConditionTools.AddConditions(codes.ToArray(), "U_WordCode",
                        SAPbouiCOM.BoConditionOperation.co_EQUAL,
                        SAPbouiCOM.BoConditionRelationship.cr_OR));
                }
                else if (CFL_Event.ChooseFromListUID == "CFL_RSC_LT01")
                {
                    var resource = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceDocument) as API.Documents.Resource.IResource;
                    var form = itemEvent.CurrentForm;
                    (resource as API.Core.UIUDOBean).LoadFromForm(form);
                    // Collects the codes of tools already linked to the resource. These go into
                    // the NOT IN clause below so a tool cannot be linked twice.
                    var currentToolCodes = resource.LinkedTools.Select(a => a.U_LinkToolCode).ToList();
                    // DataSelectorForm is configured through static properties, so each one must
                    // be set before OpenForm is called. Values left over from an earlier opening
                    // are overwritten here.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceList");
                    var currentToolCodesStatment = Core.DI.Database.QueryManager.GenerateSqlInStatment(currentToolCodes).Value;
                    // Selects only resources of type 'T' that are not already in the linked list,
                    // using the IN-list text built from currentToolCodes.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = string.Format(@"SELECT ""U_RscCode"" from ""@DORBEFEN_ORSC"" where ""U_RscType"" = 'T' and ""U_RscCode"" not in ( {0} ) ", currentToolCodesStatment);
                    // Multiple selection lets the user add several tools in one pass, unlike the
                    // planning and warning selectors, which allow only one.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = true;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = string.Empty;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RscCode") };
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(CFL_Event.ChooseFromListUID, itemEvent, true);
                    // The standard list is cancelled because the data selector takes its place.
                    SetBubbleEvent(false);
                }
                else if (CFL_Event.ChooseFromListUID == "CFL_PlanningInfoField")
                {
                    var form = itemEvent.CurrentForm;
                    // The form's "PlanInfo" data table is refilled by
                    // SetPlanningInformationDataTable and then handed to the selector as its
                    // source.
                    var dt = form.DataSources.DataTables.Item("PlanInfo");
                    try
                    {
                        API.Documents.Resource.IResource resource = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ResourceDocument);
                        (resource as API.Core.UIUDOBean).LoadFromForm(form);
                        (resource.PlanningInformation as API.Core.IUDOChildBean).SetCurrentLine(CFL_Event.Row - 1);
                        var planningInformationType = resource.PlanningInformation.U_Table;
                        // The table type decides both the rows loaded into "PlanInfo" and the
                        // selector title. A type with no matching case in
                        // GetPlanningInformationDataSelectorTitle gets an empty title.
                        CylaLia.ProcessForce.UI.Forms.Custom.Resource.ResourceFormTools.SetPlanningInformationDataTable(planningInformationType, dt);
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = GetPlanningInformationDataSelectorTitle(planningInformationType);
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = dt;
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = false;
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = "";
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("ResourcePlanningInformationFieldIdTitle"), Core.Translations.Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDescriptionTitle") };
                        // Both the field id column and the description column are shown.
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[] { true, true };
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(CFL_Event.ChooseFromListUID, itemEvent, true);
                    }
                    finally
                    {
                        // Placed in finally so the standard list is cancelled and the form COM
                        // object released even if loading the resource or opening the selector
                        // throws.
                        SetBubbleEvent(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                else if (CFL_Event.ChooseFromListUID == "CFL_WarningField")
                {
                    var form = itemEvent.CurrentForm;
                    var dt = form.DataSources.DataTables.Item("PlanInfo");
                    try
                    {
                        API.Documents.Resource.IResource resource = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ResourceDocument);
                        (resource as API.Core.UIUDOBean).LoadFromForm(form);
                        // Warnings use the header-level U_WarningTable rather than a matrix line,
                        // so no current line is set. The branch still reuses the "PlanInfo" table,
                        // the same fill helper and the same title mapping.
                        var resourceWarningType = resource.U_WarningTable;
                        CylaLia.ProcessForce.UI.Forms.Custom.Resource.ResourceFormTools.SetPlanningInformationDataTable(resourceWarningType, dt);
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = GetPlanningInformationDataSelectorTitle(resourceWarningType);
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = dt;
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = false;
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = "";
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("ResourcePlanningInformationFieldIdTitle"), Core.Translations.Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDescriptionTitle") };
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[] { true, true };
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(CFL_Event.ChooseFromListUID, itemEvent, true);
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                        // Like the planning branch, the form is released here on every path out of
                        // this block.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
            finally
            {
                // The outer finally releases the event's COM object in every case, whether a
                // branch matched, none matched, or one threw.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CFL_Event);
            }
        }

        /// <summary>
        /// Maps a planning-information table type to a translated selector title. The four known
        /// types each have their own message key, and any other value returns an empty string.
        /// </summary>
        private string GetPlanningInformationDataSelectorTitle(API.Documents.Resource.ResourcePlanningInformationTableType type)
        {
            switch (type)
            {
                case API.Documents.Resource.ResourcePlanningInformationTableType._PP_:
                    return Core.Translations.Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDataSelectorManufacturingOrderTitle");
                case API.Documents.Resource.ResourcePlanningInformationTableType._PL_:
                    return Core.Translations.Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDataSelectorOperationTitle");
                case API.Documents.Resource.ResourcePlanningInformationTableType._EN_:
                    return Core.Translations.Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDataSelectorResourceTitle");
                case API.Documents.Resource.ResourcePlanningInformationTableType._DL_:
                    return Core.Translations.Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDataSelectorDynamicTitle");
                default:
                    return "";
            }
        }
    }
}
