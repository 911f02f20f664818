/*
 * Handles the events of the resource costing form (type DORBEFEN_RscCost) and keeps the form in
 * step with an IResourceCosting document. Most handlers use the same round trip: create an empty
 * document from UdoFactoryClass, fill it from the form with LoadFromForm, change one field, and
 * write it back with LoadToForm. In find mode, the resource choose-from-list is swapped for a data
 * selector. It fills the selector's static settings and its SQL from GetSqlQuery. The chosen row
 * comes back through OnDataSelectionAfter, which opens the record and sets whether the cost matrix
 * can be edited.
 */
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System.Collections;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Logger;
using CylaLia.Core.UI.Tools.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Also loads the resize layout. Only changes to the two items listed here make
        /// OnValidateAfter refresh the form.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        /// <summary>
        /// Handles the two link buttons. Each one reads the current form into a document to get the
        /// code to open, and cancels the default link action.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IResourceCosting dms_document = UdoFactoryClass.CreateDocument(String.Empty);
                    (dms_document as UIUDOBean).LoadFromForm(form);
                    // The event is cancelled before the code is checked. So if the linked code is
                    // empty, nothing opens at all.
                    SetBubbleEvent(false);

                    if (!String.IsNullOrEmpty(dms_document.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", dms_document.DS_ResourceTableCode);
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
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IResourceCosting dms_document = UdoFactoryClass.CreateDocument(String.Empty);
                    (dms_document as UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);

                    if (!String.IsNullOrEmpty(dms_document.DS_CostCategoryTableCode))
                    {
                        // This call passes an object type as well, unlike the resource link above.
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", dms_document.DS_CostCategoryTableCode, CylaLia.ProcessForce.API.Core.ObjectTypes.CostingCategoryType);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        /// <summary>
        /// The "Load" user data source works as a counter of matrix loads to skip. For example, if
        /// it holds 2, the next two loads are cancelled and it counts down 2 → 1 → 0. After that,
        /// loads go ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // If the value isn't a number, Convert throws and the empty catch ignores it, so
                // the load goes ahead unchanged.
                int whereParam = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (whereParam > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (whereParam - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Acts only in find mode, and only for the header resource list or the UID "-1". It
        /// replaces the standard list with the data selector form, which is set up through static
        /// properties before LoadForm.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_RscCode" || oCFLEvento.ChooseFromListUID == "-1")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        DataSelectorForm.FormUid = FormUID;
                        // The query filters on the resource code typed in the header, so the
                        // selector lists only matching records.
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[1] { false };
                        // Five headers, one for each of the five columns that GetSqlQuery selects,
                        // in the same order.
                        DataSelectorForm.GridCaptions = new String[5]{ 
                                                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                                                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                                                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                                                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                                                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
                                                    };
                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                        // Cancels the standard choose-from-list so that only the data selector
                        // opens.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Refreshes the whole form from the document when a watched item's value has changed.
        /// Reading and then writing back lets the document fill in any values that depend on the
        /// edited field.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form sap_Form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCosting dms_document = UdoFactoryClass.CreateDocument(String.Empty) as IResourceCosting;
                try
                {
                    // Freezing hides the redraw while LoadToForm writes its fields. The finally
                    // block unfreezes the form even when the refresh fails.
                    sap_Form.Freeze(true);
                    (dms_document as UIUDOBean).LoadFromForm(sap_Form);
                    (dms_document as UIUDOBean).LoadToForm(sap_Form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    sap_Form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Keeps the frame rectangle 12 units larger than the cost matrix in each direction. For
        /// example, a 400×200 matrix gives a 412×212 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("Rectangle");
            SAPbouiCOM.Item item1 = items.Item("RctCstMtx");
            try
            {
                item.Width = item1.Width + 12;
                item.Height = item1.Height + 12;

            }
            finally
            {
                // Releases the COM wrappers taken above, including the form, whether or not the
                // resize succeeded.
                Memory.ReleaseComObject(item1);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Copies the value chosen from a list into the document, taken from the first selected
        /// row, and writes it back to the form. Nothing happens if no rows were selected.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                if ((oCFLEvento.SelectedObjects != null) && (oCFLEvento.SelectedObjects.Rows.Count > 0))
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        IResourceCosting dms_document = UdoFactoryClass.CreateDocument(String.Empty);
                        (dms_document as UIUDOBean).LoadFromForm(form);
                        dms_document.U_RscCode = oCFLEvento.SelectedObjects.GetValue("U_RscCode", 0);
                        (dms_document as UIUDOBean).LoadToForm(form);

                        // Editing a saved record moves the form into update mode. In add mode the
                        // form stays as it is.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        IResourceCosting dms_document = UdoFactoryClass.CreateDocument(String.Empty);
                        (dms_document as UIUDOBean).LoadFromForm(form);
                        dms_document.U_CostCategoryCode = oCFLEvento.SelectedObjects.GetValue("U_CostCode", 0);
                        (dms_document as UIUDOBean).LoadToForm(form);

                        // The cost category path also leaves find mode alone, which the resource
                        // path above does not.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Clears the resource name user data source when the form status changes. Errors, for
        /// example a missing data source, are ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try { menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = String.Empty; }
            catch { }
        }

        /// <summary>
        /// Runs when a row is picked in the data selector. It acts only while the selector holder
        /// still has a form UID and the target form is a resource costing form.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid)
                && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    if (data.Count > 0)
                    {
                        // Uses only the first row by key order of the sorted list. Any other
                        // selected rows are ignored.
                        if (data[data.Keys[0]].Count > 0)
                        {
                            // The cast assumes "Code" holds a string. Any other type throws, and
                            // the error is logged by the catch below.
                            string Code = (string)data[data.Keys[0]]["Code"];
                            if (!String.IsNullOrEmpty(Code))
                            {
                                FormOpener.OpenMasterDataForm(form, Code, ObjectTypes.CostingCategoryResourceType);
                                SAPbouiCOM.Item costMatrixItem = form.Items.Item("RctCstMtx");

                                // The cost matrix is made read-only in every mode (-1) only when
                                // the record's cost category code is "000" and editing is not
                                // enabled. Every other case makes it editable.
                                if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !ResourceCostingGuiTools.IsEditingEnabled())
                                {
                                    costMatrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                    ResourceCostingGuiTools.SetCostsMatrix(form, false);
                                }
                                else
                                {
                                    costMatrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                    ResourceCostingGuiTools.SetCostsMatrix(form, true);
                                }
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
                    form.Freeze(false);
                    // The selector form and holder are disposed in all outcomes, so a failed
                    // selection does not leave a stale selector behind.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        /// <summary>
        /// Limits this handler to item events from the resource costing form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML is found relative to the process working directory, not the assembly
            // location.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml");
        }

        /// <summary>
        /// Builds the query for the data selector from the header resource code. It returns an
        /// empty string for a null form or a form of any other type.
        /// </summary>
        private string GetSqlQuery(Form form)
        {
            if (form != null && form.TypeEx == "DORBEFEN_RscCost")
            {
                string resourceCode = (form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;

                if (!String.IsNullOrEmpty(resourceCode))
                {
                    // Asterisks are removed and single quotes are doubled before the code goes
                    // into the LIKE literal. For example, "AB*'C" becomes "AB''C". The trailing %
                    // in the query then turns it into a prefix search.
                    resourceCode = resourceCode.Replace("*", "").Replace("'", "''");
                }

                // HANA needs double-quoted identifiers. The other branch uses bracket quoting for
                // the same query.
                if (ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.hdbDataBase)
                {
                    String query = String.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", resourceCode);
                    return query;
                }
                else
                {
                    String query = String.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", resourceCode);
                    return query;
                }
            }

            return "";
        }
    }
}
