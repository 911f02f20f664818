/*
 * Handles the SAP Business One UI events of the resource costing form (type "DORBEFEN_RscCost"):
 * link buttons, choose-from-list picks, field validation, resizing and searching. Most handlers
 * work the same way: they build an empty resource costing document, fill it from the form with
 * LoadFromForm, read or change a value, and write it back with LoadToForm. In Find mode, picking a
 * resource code opens a data selector instead of the standard list. The static DataSelectorForm
 * settings are filled before that selector is dispatched, and the chosen row comes back through
 * OnDataSelectionAfter, which opens the record and then disposes the selector state. A numeric
 * "Load" user data source on the form counts how many coming matrix loads should be cancelled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;
using Message = CylaLia.Core.Messages.Message;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent and OnDataSelectionAfter.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Built in the constructor from the form's XML definition file, found under the process's
        /// current directory.
        /// </summary>
        FormResizeInfo formresizer = null;
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();
            // Only changes to the resource code text box or the costs matrix make OnValidateAfter
            // refresh the form.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");


        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The document is filled from the form only to read the linked code, so the open
            // master data form shows the value currently on screen.
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    Form form = itemEvent.CurrentForm;
                    IResourceCosting r = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.o_resource_costing) as IResourceCosting;
                    ((UIUDOBean)r).LoadFromForm(form);
                    // The default link action is cancelled even when the code is empty, so in that
                    // case nothing opens.
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(r.DS_ResourceTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", r.DS_ResourceTableCode, ObjectTypes.o_resource);

                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);

                }
            }
            else if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    Form form = itemEvent.CurrentForm;
                    IResourceCosting r = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.o_resource_costing) as IResourceCosting;
                    ((UIUDOBean)r).LoadFromForm(form);
                    // Same as the resource link, but for the cost category code and its master
                    // data form.
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(r.DS_CostCategoryTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", r.DS_CostCategoryTableCode, ObjectTypes.o_cost_category);

                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);

                }
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Each cancelled load lowers the counter by one, so a value of 2 cancels the next
                // two matrix loads and then lets later loads run. A value that can't be parsed
                // throws, the catch ignores it, and the load goes ahead.
                int LoadingFormNumber = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (LoadingFormNumber > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (LoadingFormNumber - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // A list UID of "-1" is handled the same way as the resource code list.
                if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_RscCode" || oCFLEvento.ChooseFromListUID == "-1")
                {
                    Form formEvent = itemEvent.CurrentForm;
                    // The data selector replaces the list only in Find mode; in any other mode the
                    // standard choose-from-list goes on.
                    if (formEvent.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        DataSelectorForm.FormUid = FormUID;
                        // The query is filtered by the prefix already typed in the resource code
                        // box (see GetSqlQuery).
                        DataSelectorForm.DataTable = GetSqlQuery(formEvent);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[] { false };
                        // The five captions follow, in order, the five columns that GetSqlQuery
                        // selects.
                        DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")};
                        // The DataSelectorForm properties must be set before this dispatch; the
                        // selection later arrives in OnDataSelectionAfter.
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        SetBubbleEvent(false);

                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Events where nothing changed, or that come from other controls, skip the refresh.
            if (itemEvent.ItemChanged == true && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCosting r = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.o_resource_costing) as IResourceCosting;
                try
                {
                    // The form is frozen so the read-and-write-back does not repaint field by
                    // field; the finally unfreezes it even if loading fails.
                    form.Freeze(true);
                    ((UIUDOBean)r).LoadFromForm(form);
                    ((UIUDOBean)r).LoadToForm(form);
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }


        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items oItems = form.Items;
                // The rectangle frames the costs matrix with a 12-pixel margin; for example, a
                // 400x200 matrix gives a 412x212 rectangle.
                Item oRectItem = oItems.Item("Rectangle");

                Item oMatrixItem = oItems.Item("RctCstMtx");
                try
                {
                    oRectItem.Width = oMatrixItem.Width + 12;
                    oRectItem.Height = oMatrixItem.Height + 12;
                }
                finally
                {
                    // The COM wrappers, including the form, are released in the finally so they
                    // are freed even when setting the size throws.
                    Memory.ReleaseComObject(oMatrixItem);
                    Memory.ReleaseComObject(oRectItem);
                    Memory.ReleaseComObject(oItems);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // Only the first selected row is used; closing the list with no selection changes
                // nothing.
                if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        string rscCode = oCFLEvento.SelectedObjects.GetValue("U_RscCode", 0);
                        IResourceCosting r = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.o_resource_costing) as IResourceCosting;
                        ((UIUDOBean)r).LoadFromForm(form);
                        // Only the resource code is replaced; the rest of the form's values pass
                        // through the document unchanged.
                        r.U_RscCode = rscCode;
                        ((UIUDOBean)r).LoadToForm(form);
                        // Every mode other than Add, Find included, is switched to Update so the
                        // change can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        string CostCatCode = oCFLEvento.SelectedObjects.GetValue("U_CostCode", 0);
                        IResourceCosting r = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.o_resource_costing) as IResourceCosting;
                        ((UIUDOBean)r).LoadFromForm(form);
                        r.U_CostCategoryCode = CostCatCode;
                        ((UIUDOBean)r).LoadToForm(form);
                        // Unlike the resource code branch, both Add and Find keep their mode here.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // Clears the resource name user data source on every status change; any error, for
            // example a missing data source, is ignored.
            try { menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty; }
            catch { }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Runs only while a data selector is active and the target form is a resource costing
            // form.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid)
                && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // Only the row with the lowest key in the sorted list is used; an empty list
                    // or an empty row does nothing.
                    if (data.Count > 0 && data[data.Keys[0]].Count>0) 
                    {
                        string code = (string)data[data.Keys[0]]["Code"];
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm(form, code, CylaLia.ProcessForce.API.Core.ObjectTypes.o_resource_costing);
                            Item oItem = form.Items.Item("RctCstMtx");
                            // A cost category code of "000" makes the costs matrix read-only
                            // unless ResourceCostingGuiTools allows editing; every other code
                            // makes it editable.
                            if((string)data[data.Keys[0]]["U_CostCategoryCode"]=="000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty)==false)
                            {
                                oItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                ResourceCostingGuiTools.SetCostsMatrix(form, false);
                            }
                            else
                            {
                                oItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                ResourceCostingGuiTools.SetCostsMatrix(form, true);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage(e.Message);
                }
                finally
                {
                    // Disposing both selector objects in the finally clears the search state even
                    // after an error, so the next search starts fresh.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }


        #region Predefined

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from resource costing forms reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }
        #endregion Predefined
        public void InitializeFormResizeInfo()
        {
            try
            {
                // Any failure to read the file is passed up, so the constructor fails too.
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetSqlQuery(Form form)
        {
            // A null form or a form of another type gets an empty query.
            if(form == null || form.TypeEx != "DORBEFEN_RscCost")
            {
                return "";
            }
            string code = ((SAPbouiCOM.EditText)form.Items.Item("RscCodTbx").Specific).Value;
            
            if (!string.IsNullOrEmpty(code))
            {   
                // Asterisks are removed and single quotes doubled before the value goes into the
                // SQL text; for example "AB*" becomes "AB" and the filter reads LIKE 'AB%'. An
                // empty box matches every resource code.
                code = code.Replace("*", "").Replace("'", "''"); 
            }
            // SQL Server gets bracket-quoted names; every other database type gets double-quoted
            // names with the same columns and joins.
            if (ConnectionHolder.DbType == DatabaseType.MsSQL)
            {
                // The inner joins list only costing rows whose resource and cost category both
                // exist, with the columns Code, resource code, resource name, cost category code
                // and cost category name.
                return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName " +
                                " FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode " +
                                 "  INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", code);
            }
            else
            {
                return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" " +
                                " FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" " +
                                 "  INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", code);
            }
        }
    }
}
