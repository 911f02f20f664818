/*
 * Handles the item, choose-from-list, validation, resize and data-selector events of the
 * DORBEFEN_RscCost form, which edits ORCT resource costing records linked to ORSC resources and
 * OCCT cost categories. Most handlers build an IResourceCosting document from the factory, fill it
 * from the form with LoadFromForm, change or read a field, and write it back with LoadToForm. In
 * find mode, the resource choose-from-list is replaced by a DataSelector grid fed by GetSqlQuery.
 * When a row is picked there, OnDataSelectionAfter opens the record and sets whether the costs
 * matrix is editable.
 */
using System;
using System.Collections.Generic;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.Database;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.UI;

using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Mailing;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools.DataSelector;
using DataSelectorForm = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm;
using CylaLia.ProcessForce.UI.Utils;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents;
using Microsoft.CSharp;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// Event handler bound to the DORBEFEN_RscCost form type. HandleEvent filters incoming item
    /// events to that type only.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {
        public ResourceCostingEventHandler()
        {
            // Resize layout info is loaded before the first resize event can arrive.
            InitializeFormResizeInfo();
            // Item UIDs whose changed value makes OnValidateAfter reload the whole form from the
            // document.
            validatingControls = new List<String>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }
        /// <summary>
        /// Intercepts the two link buttons beside the resource and cost category fields so that the
        /// matching master data form opens instead of the default link behaviour.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    SAPbouiCOM.Form currentform = itemEvent.CurrentForm;
                    // A fresh document filled from the form is used only to read the code
                    // currently shown.
                    IResourceCosting resCostDoc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ORCT) as IResourceCosting);
                    (resCostDoc as UIUDOBean).LoadFromForm(currentform);
                    // The default action is cancelled before the code is checked, so an empty code
                    // opens nothing at all.
                    base.SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(resCostDoc.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", resCostDoc.DS_ResourceTableCode, ObjectTypes.DORBEFEN_ORSC, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    SAPbouiCOM.Form currentform = itemEvent.CurrentForm;
                    IResourceCosting resCostDoc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ORCT) as IResourceCosting);
                    (resCostDoc as UIUDOBean).LoadFromForm(currentform);
                    base.SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(resCostDoc.DS_CostCategoryTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", resCostDoc.DS_CostCategoryTableCode, ObjectTypes.DORBEFEN_OCCT, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }
        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to suppress. With a
        /// value of 2, the next two loads are cancelled (2 to 1, then 1 to 0) and the third
        /// proceeds. Any exception, such as a non-numeric value, is ignored and the event passes
        /// on.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentform = itemEvent.CurrentForm;
            try
            {
                if (Convert.ToInt32(currentform.DataSources.UserDataSources.Item("Load").Value) > 0)
                {
                    base.SetBubbleEvent(false);
                    currentform.DataSources.UserDataSources.Item("Load").Value = (Convert.ToInt32(currentform.DataSources.UserDataSources.Item("Load").Value) - 1).ToString();
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// In find mode, replaces the resource choose-from-list with the DataSelector grid. The UID
        /// "-1" is handled the same as CFL_Hdr_RscCode.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode" || cfl.ChooseFromListUID == "-1")
                {
                    SAPbouiCOM.Form currentform = itemEvent.CurrentForm;
                    if (currentform.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        // The static DataSelectorForm settings must all be assigned before
                        // Dispatch loads the selector form, which reads them.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = GetSqlQuery(currentform);
                        DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[] { false };
                        // Five captions match the five columns selected by GetSqlQuery, in order:
                        // code, resource code, resource name, cost category code, cost category
                        // name.
                        DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                                                                       Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                                                                       Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                                                                       Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                                                                       Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn") };
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        // Cancels the standard choose-from-list so only the selector opens.
                        base.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// After a listed control changes, the form is reloaded by a round trip through the
        /// document, so values it derives from the form are written back.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentform = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCosting ResCostDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ORCT) as IResourceCosting;
                try
                {
                    // Freezing suspends redrawing during the reload. The finally block unfreezes
                    // the form even when loading fails.
                    currentform.Freeze(true);
                    (ResCostDoc as UIUDOBean).LoadFromForm(currentform);
                    (ResCostDoc as UIUDOBean).LoadToForm(currentform);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    currentform.Freeze(false);
                }
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Keeps the frame item "Rectangle" 12 pixels wider and taller than the costs matrix. For
        /// example, a 400x200 matrix gives a 412x212 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = currentForm.Items;
            SAPbouiCOM.Item rct = items.Item("Rectangle");
            SAPbouiCOM.Item rctCst = items.Item("RctCstMtx");
            try
            {
                rct.Width = rctCst.Width + 12;
                rct.Height = rctCst.Height + 12;
            }
            finally
            {
                // The COM wrappers are released in reverse order of acquisition, even if setting
                // the size throws.
                Memory.ReleaseComObject(rctCst);
                Memory.ReleaseComObject(rct);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Copies the code from the first selected row into the document and writes the document
        /// back to the form. Empty selections are ignored.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {

                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                {
                    if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        SAPbouiCOM.Form currentform = itemEvent.CurrentForm;
                        IResourceCosting ResCostDoc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ORCT) as IResourceCosting);
                        (ResCostDoc as UIUDOBean).LoadFromForm(currentform);
                        ResCostDoc.U_RscCode = cfl.SelectedObjects.GetValue("U_RscCode", 0);
                        (ResCostDoc as UIUDOBean).LoadToForm(currentform);
                        // Any mode other than add, including find mode, is switched to update.
                        if (currentform.Mode != BoFormMode.fm_ADD_MODE)
                            currentform.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        SAPbouiCOM.Form currentform = itemEvent.CurrentForm;
                        IResourceCosting ResCostDoc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ORCT) as IResourceCosting);
                        (ResCostDoc as UIUDOBean).LoadFromForm(currentform);
                        ResCostDoc.U_CostCategoryCode = cfl.SelectedObjects.GetValue("U_CostCode", 0);
                        (ResCostDoc as UIUDOBean).LoadToForm(currentform);
                        // Unlike the resource branch, this branch also leaves find mode unchanged.
                        if (currentform.Mode != BoFormMode.fm_ADD_MODE && currentform.Mode != BoFormMode.fm_FIND_MODE)
                            currentform.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }

            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Clears the ORCTRscNm user data source when the form status changes. A missing data
        /// source is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try { menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty; } catch { }
        }
        /// <summary>
        /// Receives rows picked in the DataSelector. It acts only when a selection is pending in
        /// DataSelectorHolder and the target form has the DORBEFEN_RscCost type.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, System.Collections.Generic.SortedList<int, System.Collections.Generic.Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                SAPbouiCOM.Form currentform = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    currentform.Freeze(true);
                    string cardCode;
                    // SortedList keys are ordered, so Keys[0] is the row with the lowest key. Both
                    // the list and that row must be non-empty before "Code" is read.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        cardCode = (string)(data[data.Keys[0]])["Code"];
                        if (!string.IsNullOrEmpty(cardCode))
                        {
                            // The chosen record is opened into the current form before the matrix
                            // editability is set.
                            FormOpener.OpenMasterDataForm(currentform, cardCode, ObjectTypes.DORBEFEN_ORCT);
                            Item costCatMtx = currentform.Items.Item("RctCstMtx");
                            string catCode = (string)(data[data.Keys[0]])["U_CostCategoryCode"];
                            // The matrix is locked only when the category code is "000" and
                            // IsEditingEnabled returns false for an empty argument. Every other
                            // case makes it editable. The value -1 is passed as the mode argument
                            // of SetAutoManagedAttribute.
                            if (catCode == "000" &&
                                !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                costCatMtx.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                ResourceCostingGuiTools.SetCostsMatrix(currentform, false);
                            }
                            else
                            {
                                costCatMtx.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                ResourceCostingGuiTools.SetCostsMatrix(currentform, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // The selector's static state is disposed whether opening succeeded or not, so
                    // a later selection starts clean.
                    currentform.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current directory, so it depends on
            // the working directory the add-on is started with.
            this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
        }
        /// <summary>
        /// Builds the selector query listing costing records whose resource code starts with the
        /// value typed in RscCodTbx. Inner joins drop records without a matching resource or cost
        /// category. It returns "" for a null form or another form type.
        /// </summary>
        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
                return "";
            string rescCode = (form.Items.Item("RscCodTbx").Specific as EditText).Value;
            if (!string.IsNullOrEmpty(rescCode))
            {
                // Asterisks are removed and single quotes doubled, so "R*1" becomes the pattern
                // 'R1%' and O'B becomes O''B inside the literal. An empty box gives '%', which
                // matches every resource code.
                rescCode = rescCode.Replace("*", "").Replace("'", "''");
            }
            // SQL Server uses bracketed identifiers. Any other database type gets the
            // double-quoted form.
            if (ConnectionHolder.DbType == DatabaseType.dst_MSSQL)
                return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", rescCode);
            return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", rescCode);
        }
    }
}
