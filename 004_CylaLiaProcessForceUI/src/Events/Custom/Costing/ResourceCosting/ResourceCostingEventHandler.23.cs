/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_RscCost", which edit resource
 * costing records. Link buttons open the resource or cost category master data for the code
 * currently on the form. Choose-from-list picks write the chosen code into a resource costing
 * document and push it back to the form. A find-mode lookup runs through a data selector form fed
 * by a SQL query built here. Most handlers repeat one pattern: create an empty document through
 * the factory, load it from the form, change it, then load it back. The static DataSelectorForm
 * and DataSelectorHolder carry state from OnChooseFromListBefore to OnDataSelectionAfter, which
 * disposes both.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Data;
using CylaLia.Core.DI.Interface;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up resize data from the form's XML definition and lists the items whose validation
        /// triggers the refresh in OnValidateAfter.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();

            // OnValidateAfter reloads the form only for the resource code text box and the cost
            // matrix; it ignores changes to any other item.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RscCodLnk") // if link is pressed on
            {
                try
                {
                    // opens link to current chosen resource adequate resource form
                    Form form = itemEvent.CurrentForm;
                    // A fresh document is loaded from the form, so the link follows whatever
                    // resource code is on screen, even if it is not saved yet.
                    IResourceCosting resourceCosting = (IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DS_Cost);
                    (resourceCosting as UIUDOBean).LoadFromForm(form);
                    // Bubbling is stopped whether or not a form is then opened. If an exception is
                    // thrown before this line, the event still bubbles.
                    SetBubbleEvent(false);
                    // An empty code means no resource is chosen yet, so nothing is opened.
                    if (!string.IsNullOrEmpty(resourceCosting.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCosting.DS_ResourceTableCode, ObjectTypes.DS_Rsc, false);
                    }

                }
                catch (System.Exception ex)
                {
                    // Errors are registered instead of rethrown, so a failed link press leaves the
                    // form as it was.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "CstCatLnk") // if link is pressed on
            {
                try
                {
                    // opens link to current chosen cost category adequate resource form
                    Form form = itemEvent.CurrentForm;
                    // Same steps as the resource link, but this reads the cost category code and
                    // opens the "DORBEFEN_CCCT" form.
                    IResourceCosting resourceCosting = (IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DS_Cost);
                    (resourceCosting as UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(resourceCosting.DS_CostCategoryTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", resourceCosting.DS_CostCategoryTableCode, ObjectTypes.DS_CostCat, false);
                    }

                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source works as a countdown. While it is positive, each
                // matrix load is cancelled and the counter drops by one. For example, a value of 2
                // suppresses the next two loads and then lets the rest through. A non-numeric
                // value throws before bubbling is stopped, and the empty catch then lets the load
                // proceed.
                int iLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (iLoad > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = ((iLoad - 1).ToString());
                }
            }
            catch (System.Exception)
            {
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = ((ChooseFromListEvent)(itemEvent.CFL_Event));
                // Takes over the resource code list, or a list with UID "-1", but only in find
                // mode. In any other mode the event continues unchanged.
                if (((cflEvent.ChooseFromListUID == "CFL_Hdr_RscCode") || (cflEvent.ChooseFromListUID == "-1")))
                {
                    Form oForm = itemEvent.CurrentForm;

                    if (oForm.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        DataSelectorForm.FormUid = FormUID;
                        // The query limits rows to resource codes that start with the text already
                        // typed in the resource code box.
                        DataSelectorForm.DataTable = GetSqlQuery(oForm);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[1];
                        DataSelectorForm.GridCaptions = new string[5] { Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn") };
                        // Opening the selector and cancelling bubbling replaces the standard list.
                        // The selection is handled in OnDataSelectionAfter.
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        SetBubbleEvent(false);

                    }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // ItemChanged skips the reload when a listed item lost focus without a new value.
            if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
            {
                // Reading the form into a fresh document and writing it straight back refreshes
                // the form from the document's view of the current values.
                IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DS_Cost) as IResourceCosting;
                try
                {
                    // Freezing avoids a repaint for each field. The finally block always
                    // unfreezes, even on error, so the form is never left frozen.
                    form.Freeze(true);
                    (resourceCosting as UIUDOBean).LoadFromForm(form);
                    (resourceCosting as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // The failure is shown in the status bar and also registered.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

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
            Form oForm = itemEvent.CurrentForm;
            
            Items items = oForm.Items;

            Item itemrectangle = items.Item("Rectangle");

            Item oMtxCst = items.Item("RctCstMtx");
            try
            {
                // The frame rectangle stays 12 units larger than the matrix on each axis. For
                // example, a 500 by 200 matrix gives a 512 by 212 rectangle.
                itemrectangle.Width = oMtxCst.Width + 12;
                itemrectangle.Height = oMtxCst.Height + 12;
            }
            finally
            {
                // The COM wrappers are released in finally, even if resizing fails. The form
                // reference is released too, so it must not be used after this.
                Memory.ReleaseComObject(oMtxCst);
                Memory.ReleaseComObject(itemrectangle);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = ((ChooseFromListEvent)(itemEvent.CFL_Event));
                // Nothing happens when the user cancels the list or selects no rows.
                if ((null != cflEvent.SelectedObjects) && (cflEvent.SelectedObjects.Rows.Count > 0))
                {
                    if (cflEvent.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        Form form = itemEvent.CurrentForm;

                        IResourceCosting resourceCosting = (IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DS_Cost);
                        (resourceCosting as UIUDOBean).LoadFromForm(form);

                        // Only the first selected row is used, read from its "U_RscCode" column.
                        resourceCosting.U_RscCode = cflEvent.SelectedObjects.GetValue("U_RscCode", 0);

                        (resourceCosting as UIUDOBean).LoadToForm(form);

                        // Marks the form as changed. This branch switches a form in find mode to
                        // update mode too, whereas the cost category branch leaves find mode
                        // alone.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        Form form = itemEvent.CurrentForm;

                        IResourceCosting resourceCosting = (IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DS_Cost);
                        (resourceCosting as UIUDOBean).LoadFromForm(form);

                        // The list returns the code in "U_CostCode", which maps to the document's
                        // U_CostCategoryCode.
                        resourceCosting.U_CostCategoryCode = cflEvent.SelectedObjects.GetValue("U_CostCode", 0);

                        (resourceCosting as UIUDOBean).LoadToForm(form);

                        // Add and find modes keep their mode; any other mode becomes update mode.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the "ORCTRscNm" user data source on every form status change. Any
                // failure, such as a missing data source, is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch
            {

            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Acts only when a selector is pending and the form with this UID is a resource
            // costing form.
            if (false == string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);

                    // Rows arrive in a list sorted by integer key. Only the first row, the lowest
                    // key, is used, and it must have at least one column.
                    if ((data.Count > 0) && (data[data.Keys[0]].Count > 0))
                    {
                        // "Code" comes from the first column of the query built in GetSqlQuery.
                        string documentCode = (string)data[data.Keys[0]]["Code"];

                        if (!string.IsNullOrEmpty(documentCode))
                        {
                            // Loads the chosen resource costing record into the current form.
                            FormOpener.OpenMasterDataForm(form, documentCode, ObjectTypes.DS_Cost);
                            Item matrixItem = form.Items.Item("RctCstMtx");

                            // A cost category code of "000" locks the cost matrix unless
                            // ResourceCostingGuiTools.IsEditingEnabled allows editing. Every other
                            // code unlocks it.
                            if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                matrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                ResourceCostingGuiTools.SetCostsMatrix(form, false);
                            }
                            else
                            {
                                matrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                ResourceCostingGuiTools.SetCostsMatrix(form, true);
                            }
                        }
                    }

                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);

                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // The finally block always unfreezes the form and disposes the selector state,
                    // even after a failed open, so the next lookup starts clean.
                    form.Freeze(false);

                    DataSelectorForm.Dispose();

                    DataSelectorHolder.Dispose();
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler's item events to the resource costing form type.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        #region HelperClass
        public void InitializeFormResizeInfo()
        {
            // The XML path is built from the process's current working directory.
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
        }

        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            // Returns an empty string for a null form or a form of another type.
            if (null == form || (null != form && form.TypeEx != "DORBEFEN_RscCost"))
            {
                return "";
            }
            
            string name = (form.Items.Item("RscCodTbx").Specific as EditText).Value;

            if(!string.IsNullOrEmpty(name))
            {
                // Asterisks are removed and single quotes doubled so the value stays inside the
                // SQL literal. For example, "R*'1" becomes "R''1" and matches codes starting with
                // R'1. Empty input gives LIKE '%', which matches every code.
                name = name.Replace("*", "").Replace("'", "''");
            }

            // SQL Server uses bracketed identifiers, while every other database type uses
            // double-quoted ones. The inner joins drop any costing row whose resource or cost
            // category has no matching record.
            if (CylaLia.Core.Connection.ConnectionHolder.DbType == DatabaseType.MsSql)
            {
                return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName " +
                                    "FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode " +
                                    "WHERE RscCost.U_RscCode LIKE '{0}%'", name);
            }
            else
            {
                return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" " +
                                     "FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" " +
                                     "WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", name);
            }

        }
        #endregion
    }
}
