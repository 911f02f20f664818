/*
 * Drives the lookups on the resource form and applies what the user picks in them. Before a
 * choose-from-list opens, OnChooseFromListBefore either narrows the standard list with conditions
 * built from the form's current data or cancels it and opens the shared DataSelectorForm instead.
 * When a DataSelectorForm choice comes back, OnDataSelectionAfter loads the resource document from
 * the form, writes the chosen values into it, loads it back and switches an OK-mode form to update
 * mode. DataSelectorForm is configured through its properties before each OpenForm call, and a
 * "Load" user data source acts as a counter of matrix loads to cancel. Forms, data sources and
 * list events are released in finally blocks once they have been used.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Resource;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.Resource;
using CylaLia.ProcessForce.UI.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{

    internal partial class ResourceEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the resize flag, the item ids put in ItemsToValidate and the helper used when the
        /// form is restored.
        /// </summary>
        public ResourceEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
            ItemsToValidate.Add("rscPrpMtx");
            ItemsToValidate.Add("rscLToMtx");
            ItemsToValidate.Add("rscAttMtx");
            ItemsToValidate.Add("rscCodBox");
            ItemsToValidate.Add("DORBEFEN_RSC3");
            ItemsToValidate.Add("SqlQryCbx");
            ItemsToValidate.Add("WrnTabCmb");
            ItemsToValidate.Add("WrnFldTbx");

            InitializeFormResizeInfo();
            formRestoreAdjHelper = new global::CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Builds an empty resource document and fills only its "header" part from the form,
        /// leaving the line tables unloaded.
        /// </summary>
        private IResource GetResourceUdo(Form form)
        {
            IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
            resource.LoadFromForm(form, new[] { "header" });
            return resource;
        }

        /// <summary>
        /// Treats the "Load" user data source as a countdown: while it is above zero, each matrix
        /// load is cancelled and the value drops by one. For example, "2" cancels the next two
        /// loads and leaves "0". If the value can't be converted to a number, the exception is
        /// swallowed, SetBubbleEvent is never reached and the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                int loadVal;
                if ((loadVal = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value)) > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (loadVal - 1).ToString();
                }
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Reads row 0 of the header table: true gives U_WhsCode and false gives U_RWhsCode. The
        /// data source is released in finally, after the value has been read.
        /// </summary>
        public string GetWhs(bool issue, DBDataSources sources)
        {
            DBDataSource dbDataSource = sources.Item("@DORBEFEN_ORSC");
            try
            {
                return dbDataSource.GetValue(issue ? "U_WhsCode" : "U_RWhsCode", 0);
            }
            finally
            {
                Memory.ReleaseComObject(dbDataSource);
            }
        }

        /// <summary>
        /// Looks up BinActivat for the warehouse in OWHS. Only "Y", in any letter case, counts as
        /// bins enabled, and an empty or missing result gives false.
        /// </summary>
        private bool HasBins(string whs)
        {
            string binActivat = QueryManager.ExecuteSimpleQuery<string>("", "OWHS", "BinActivat", "WhsCode", whs);
            if (string.IsNullOrEmpty(binActivat)) return false;
            return binActivat.Equals("Y", StringComparison.CurrentCultureIgnoreCase);
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            try
            {
                // Both bin lists depend on whether their warehouse manages bins.
                if (cfl.ChooseFromListUID == "DORBEFEN_Bin" || cfl.ChooseFromListUID == "DORBEFEN_RBin")
                {
                    // "DORBEFEN_Bin" reads the issue warehouse and the other bin list reads the
                    // receipt warehouse. The value is trimmed because database fields can come
                    // back padded.
                    string whs = GetWhs(cfl.ChooseFromListUID == "DORBEFEN_Bin", itemEvent.CurrentForm.DataSources.DBDataSources).Trim();
                    // With bins, the list is limited to bins of that one warehouse. Without them,
                    // the list is cancelled and never opens, because the warehouse has no bin to
                    // offer.
                    if (HasBins(whs))
                    {
                        var conditions = ChooseFromListConditionTools.AddConditions(new string[] { whs }, "WhsCode", SAPbouiCOM.BoConditionOperation.co_EQUAL, SAPbouiCOM.BoConditionRelationship.cr_NONE);
                        itemEvent.CurrentForm.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(conditions);
                    }
                    else
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                }
                else if (cfl.ChooseFromListUID == "CFL_RSC_PRP1" || cfl.ChooseFromListUID == "CFL_RSC_PRP1_MULTI" || cfl.ChooseFromListUID == "CFL_RSC_PRP2" || cfl.ChooseFromListUID == "CFL_RSC_PRP2_MULTI")
                {
                    // Property codes already used on other rows are excluded, so a property can't
                    // be picked twice, while the current row's own code stays selectable.
                    List<string> props = new List<string>();
                    Form form = itemEvent.CurrentForm; DBDataSource res1 = form.DataSources.DBDataSources.Item("@DORBEFEN_RSC1");
                    // cfl.Row is 1-based and the data source is 0-based. For rows A, B and C with
                    // the list opened on row 2, index 1 is skipped and the conditions exclude A
                    // and C.
                    int currentRow = cfl.Row - 1;
                    for (int i = 0; i < res1.Size; i++)
                        if (i != currentRow)
                            props.Add(res1.GetValue("U_PrpCode", i));
                    // NOT_EQUAL joined by AND means a record must differ from every collected
                    // code.
                    form.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(props.ToArray(), "U_RscPrpCode", SAPbouiCOM.BoConditionOperation.co_NOT_EQUAL, SAPbouiCOM.BoConditionRelationship.cr_AND));
                }
                else if (cfl.ChooseFromListUID == "CFL_WordCode")
                {
                    // The document is loaded from the form so the property on the clicked line can
                    // be read, and only the words linked to that property are allowed.
                    IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
                    Form form = itemEvent.CurrentForm;
                    resource.LoadFromForm(form);
                    resource.Properties.SetCurrentLine(itemEvent.Row - 1);
                    string propCode = resource.Properties.U_PrpCode;
                    List<string> conditions = new List<string>();
                    // The recordset is walked by RecordCount with MoveNext and is disposed by the
                    // using block.
                    using (CTRecordset rst = TechnologyQueries.GetResourcePropertyWordsCodes("", propCode))
                        for (int i = 0; i < rst.RecordCount; i++)
                        {
                            conditions.Add(rst.Fields.Item("U_WordCode").Value);
                            rst.MoveNext();
                        }
                    // With no words for the property the list is cancelled. The conditions are
                    // still set on the list object, but it won't open.
                    if (conditions.Count == 0) SetBubbleEvent(false);
                    // EQUAL joined by OR lets a record through if it matches any one allowed word
                    // code.
                    form.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(conditions.ToArray(), "U_WordCode", SAPbouiCOM.BoConditionOperation.co_EQUAL, SAPbouiCOM.BoConditionRelationship.cr_OR));
                }
                else if (cfl.ChooseFromListUID == "CFL_RSC_LT01")
                {
                    // Linked tools use the DataSelectorForm instead of the standard list so that
                    // several tools can be picked at once. Codes already in LinkedTools are
                    // excluded.
                    IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
                    Form form = itemEvent.CurrentForm;
                    resource.LoadFromForm(form);
                    List<string> excludedTools = resource.LinkedTools.Select(a => a.U_LinkToolCode).ToList();

                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceList");
                    string inClause = QueryManager.GenerateSqlInStatment(excludedTools).Value;
                    // Offers only resources with U_RscType 'T' whose code isn't in the generated
                    // IN list. The chosen rows come back through OnDataSelectionAfter as
                    // "CFL_RSC_LT01".
                    DataSelectorForm.DataTable = string.Format(@"SELECT ""U_RscCode"" from ""@DORBEFEN_ORSC"" where ""U_RscType"" = 'T' and ""U_RscCode"" not in ( {0} ) ", inClause);
                    DataSelectorForm.MultipleSelection = true;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.FormUid = FormUID;
                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_RscCode") };

                    DataSelectorForm.OpenForm(cfl.ChooseFromListUID, itemEvent, true);
                    // The standard list is cancelled after the selector opens, so only the custom
                    // selector is shown.
                    SetBubbleEvent(false);
                }
                else if (cfl.ChooseFromListUID == "CFL_PlanningInfoField")
                {
                    // The field list depends on the table type chosen on the clicked
                    // planning-information line. The "PlanInfo" data table is refilled for that
                    // type and handed to the selector.
                    Form form = itemEvent.CurrentForm;
                    DataTable dt = form.DataSources.DataTables.Item("PlanInfo");
                    try
                    {
                        IResource resource = UdoFactoryClass.CreateDocument("", ObjectTypes.Resource);
                        resource.LoadFromForm(form);
                        // cfl.Row is 1-based, so 1 is subtracted to reach the document line.
                        resource.PlanningInformation.SetCurrentLine(cfl.Row - 1);

                        ResourcePlanningInformationTableType tableType = resource.PlanningInformation.U_Table;
                        ResourceFormTools.SetPlanningInformationDataTable(tableType, dt);

                        DataSelectorForm.Title = GetPlanningInformationDataSelectorTitle(tableType);
                        DataSelectorForm.DataTable = dt;
                        // Single selection is used because OnDataSelectionAfter reads only the
                        // first returned entry.
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = "";
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.GridCaptions = new string[]
                        {
                            Translation.GetTranslatedMessage("ResourcePlanningInformationFieldIdTitle"),
                            Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDescriptionTitle"),
                        };
                        // One flag per caption, so both the field id and description columns are
                        // shown.
                        DataSelectorForm.GridVisibles = new bool[]
                        {
                            true,
                            true
                        };

                        DataSelectorForm.OpenForm(cfl.ChooseFromListUID, itemEvent, true);
                    }
                    finally
                    {
                        // The standard list is cancelled and the form released in finally, so this
                        // also happens when building or opening the selector throws.
                        SetBubbleEvent(false);
                        Memory.ReleaseComObject(form);
                    }
                }
                else if (cfl.ChooseFromListUID == "CFL_WarningField")
                {
                    // Same flow as the planning field, but the table type comes from the header's
                    // U_WarningTable and not from a line, so no row is selected. The same
                    // "PlanInfo" data table is reused.
                    Form form = itemEvent.CurrentForm;
                    DataTable dt = form.DataSources.DataTables.Item("PlanInfo");
                    try
                    {
                        IResource resource = UdoFactoryClass.CreateDocument("", ObjectTypes.Resource);
                        resource.LoadFromForm(form);

                        ResourcePlanningInformationTableType tableType = resource.U_WarningTable;
                        ResourceFormTools.SetPlanningInformationDataTable(tableType, dt);

                        DataSelectorForm.Title = GetPlanningInformationDataSelectorTitle(tableType);
                        DataSelectorForm.DataTable = dt;
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = "";
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.GridCaptions = new string[]
                        {
                            Translation.GetTranslatedMessage("ResourcePlanningInformationFieldIdTitle"),
                            Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDescriptionTitle"),
                        };
                        DataSelectorForm.GridVisibles = new bool[]
                        {
                            true,
                            true
                        };

                        DataSelectorForm.OpenForm(cfl.ChooseFromListUID, itemEvent, true);
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            finally
            {
                // The list event object is released on every branch, including the early return
                // when a warehouse has no bins.
                Memory.ReleaseComObject(cfl);
            }
        }

        /// <summary>
        /// Maps each table type to a translated selector title. Any other value gives an empty
        /// title.
        /// </summary>
        private string GetPlanningInformationDataSelectorTitle(ResourcePlanningInformationTableType type)
        {
            switch (type)
            {
                case ResourcePlanningInformationTableType.ProductionOrder:
                    return Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDataSelectorManufacturingOrderTitle");

                case ResourcePlanningInformationTableType.Operation:
                    return Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDataSelectorOperationTitle");

                case ResourcePlanningInformationTableType.Resource:
                    return Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDataSelectorResourceTitle");

                case ResourcePlanningInformationTableType.Other:
                    return Translation.GetTranslatedMessage("ResourcePlanningInformationFieldDataSelectorDynamicTitle");

                default:
                    return "";
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Only selections made from a resource master form are handled. The branch is chosen
            // by the list id passed to OpenForm.
            if (evargs.MasterFormTypeEx == "DORBEFEN_Resource")
            {
                if (evargs.Type == "CFL_RSC_LT01")
                {
                    // An empty selection leaves the form untouched.
                    if (evargs.Values == null || evargs.Values.Count == 0) return;

                    Form form = ConnectionHolder.Application.Forms.Item(FormUID);
                    form.Freeze(true);
                    IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource);
                    resource.LoadFromForm(form, true);
                    try
                    {

                        Form oldForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                        // Picked tools are written to consecutive lines, starting at the row the
                        // list was opened on, and a new line is added whenever writing reaches the
                        // end. With 3 lines, opening on row 3 and picking two tools, index 2 is
                        // written, row becomes 3 equal to Count so a line is added, index 3 is
                        // written, row becomes 4 and another line is added. The table thus keeps
                        // an empty last line.
                        int row = evargs.Row - 1;
                        foreach (KeyValuePair<int, Dictionary<string, object>> val in evargs.Values)
                        {

                            resource.LinkedTools.SetCurrentLine(row);
                            resource.LinkedTools.U_LinkToolCode = val.Value["U_RscCode"].ToString();
                            row++;

                            if (row == resource.LinkedTools.Count)
                            {
                                resource.LinkedTools.Add();
                            }
                        }
                        Memory.ReleaseComObject(oldForm);

                    }
                    finally
                    {
                        // Runs in finally, so lines written before an exception still reach the
                        // form and the form is always unfrozen and released. An OK-mode form is
                        // switched to update mode so the change gets saved.
                        resource.LoadToForm(form);
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
                else if (evargs.Type == "CFL_PlanningInfoField")
                {
                    if (evargs.Values == null || evargs.Values.Count == 0) return;

                    Form form = ConnectionHolder.Application.Forms.Item(FormUID);
                    try
                    {
                        form.Freeze(true);
                        IResource resource = UdoFactoryClass.CreateDocument("", ObjectTypes.Resource);
                        resource.LoadFromForm(form, true);
                        resource.PlanningInformation.SetCurrentLine(evargs.Row - 1);

                        // Single selection is used here, so the first key holds the chosen row,
                        // and its "FieldId" becomes the line's field.
                        resource.PlanningInformation.U_Field = evargs.Values[evargs.Values.Keys[0]]["FieldId"].ToString();
                        // Called after U_Field is set and before LoadToForm, so what it sets is
                        // written back to the form together with the new field.
                        resource.PlanningInformation.SetSqlVariable();
                        resource.LoadToForm(form);
                        // Only OK mode is switched, so add mode and update mode stay as they are.
                        if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
                else if (evargs.Type == "CFL_WarningField")
                {
                    if (evargs.Values == null || evargs.Values.Count == 0) return;

                    Form form = ConnectionHolder.Application.Forms.Item(FormUID);
                    try
                    {
                        form.Freeze(true);
                        IResource resource = UdoFactoryClass.CreateDocument("", ObjectTypes.Resource);
                        resource.LoadFromForm(form, true);
                        
                        // Same as the planning field, but on the header's warning field, followed
                        // by the header-level SQL variable call.
                        resource.U_WarningField = evargs.Values[evargs.Values.Keys[0]]["FieldId"].ToString();
                        resource.SetWarningSqlVariable();
                        resource.LoadToForm(form);
                        if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
        }

        /// <summary>
        /// A click on a picker gets no handling here before its default action.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
