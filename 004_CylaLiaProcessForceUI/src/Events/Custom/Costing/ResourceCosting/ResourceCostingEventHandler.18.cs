/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_RscCost", which edit a resource
 * costing record. Most handlers create an empty IResourceCosting bean from the factory, fill it
 * from the current form with LoadFromForm, read or change it, and write it back with LoadToForm so
 * the form shows the bean's state. In find mode the resource-code choose-from-list is replaced by
 * a custom data selector fed by GetSqlQuery. The selected row comes back through
 * OnDataSelectionAfter, which opens that record in the form and decides whether the costs matrix
 * can be edited.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using CylaLia.ProcessForce.AOP.Logger;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// The form type string here is the same one that HandleEvent and OnDataSelectionAfter compare
    /// against.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    [Log]
    internal class ResourceCostingEventHandler : ApplicationItemEvent
    {
        [Log]
        public ResourceCostingEventHandler()
        {
            // The resize layout is read from the form XML when the handler is constructed, so a
            // missing or unreadable file fails construction. The validatingControls entries are
            // the only items whose changes trigger the bean refresh in OnValidateAfter.
            InitializeFormResizeInfo();
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Each link button reads its code from a bean loaded from the form and opens the
                // matching master data form. If the form holds no code, nothing opens.
                if (itemEvent.ItemUID == "RscCodLnk")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;

                        // A fresh bean built from an empty key is filled from the form only to
                        // read the code. If the cast to UIUDOBean yields null, the resulting
                        // exception is registered by the inner catch rather than thrown.
                        IResourceCosting documentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Costing);
                        (documentBean as UIUDOBean).LoadFromForm(form);

                        // Bubbling is cancelled before the empty check, so the standard link
                        // handling is suppressed even when no master data form is opened.
                        SetBubbleEvent(false);

                        if (!string.IsNullOrEmpty(documentBean.DS_ResourceTableCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_12", documentBean.DS_ResourceTableCode, ObjectTypes.Resource);
                        }
                    }
                    catch (Exception exception)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                    }
                }
                else if (itemEvent.ItemUID == "CstCatLnk")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;

                        IResourceCosting documentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Costing);
                        (documentBean as UIUDOBean).LoadFromForm(form);

                        SetBubbleEvent(false);

                        if (!string.IsNullOrEmpty(documentBean.DS_CostCategoryTableCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", documentBean.DS_CostCategoryTableCode, ObjectTypes.ConstCategory);
                        }
                    }
                    catch (Exception exception)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError
                        (exception.Message, true, exception);
                    }
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown. While it is above zero,
                    // each matrix load is cancelled and the value drops by one. For example, 2
                    // cancels this load and the next, and later loads go through. An empty or
                    // non-numeric value makes Convert.ToInt32 throw; the empty catch swallows it
                    // and the load proceeds.
                    int pageNumber = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (pageNumber > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (pageNumber - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                // The resource-code list and the list with UID "-1" are handled alike. Only find
                // mode is intercepted; in other modes the standard choose-from-list runs.
                if(chooseFromListEvent.ChooseFromListUID == "CFL_Hdr_RscCode" || chooseFromListEvent.ChooseFromListUID=="-1")
                {
                    Form form = itemEvent.CurrentForm;
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        // The data selector is configured through static members, so they are all
                        // set before the selector form is dispatched. DataTable receives the SQL
                        // text, not rows.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[] { false };
                        // The five captions follow the column order of the SELECT in GetSqlQuery:
                        // Code, resource code, resource name, cost category code and cost category
                        // name.
                        DataSelectorForm.GridCaptions = new string[] { CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")};

                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        // Cancelling the event stops the standard choose-from-list window from
                        // opening after the custom selector.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError
                    (exception.Message, true, exception);
            }
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // The round trip LoadFromForm then LoadToForm rewrites the whole form from the
                // bean whenever a watched item changes. Freezing hides the repaint, and the
                // finally block unfreezes the form even when the refresh fails.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IResourceCosting documentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Costing) as IResourceCosting;

                    try
                    {
                    form.Freeze(true);

                    (documentBean as UIUDOBean).LoadFromForm(form);
                    (documentBean as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception exception)
                    {
                        // A refresh failure is both shown on the status bar and registered, and
                        // the form stays in whatever state the failed load left it.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exception.Message);

                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;

                Item item = items.Item("Rectangle");
                Item matrix = items.Item("RctCstMtx");

                try
                {
                    // The frame item is kept 12 units larger than the matrix in each direction.
                    // For example, a matrix of 500 by 200 gives a rectangle of 512 by 212.
                    item.Width = matrix.Width + 12;
                    item.Height = matrix.Height + 12;
                }
                finally
                {
                    // The COM references are released in the finally block, so they are freed even
                    // if setting the size throws.
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                // A cancelled or empty selection has no rows and is ignored. Only the first
                // selected row (index 0) is used.
                if (chooseFromListEvent.SelectedObjects != null && chooseFromListEvent.SelectedObjects.Rows.Count > 0)
                {
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        Form form = itemEvent.CurrentForm;

                        IResourceCosting documentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Costing);
                            (documentBean as UIUDOBean).LoadFromForm(form);

                            // Only the resource code is taken from the selection. The rest of the
                            // bean keeps the values just read from the form.
                            documentBean.U_RscCode = (string)chooseFromListEvent.SelectedObjects.GetValue("U_RscCode", 0);
                            (documentBean as UIUDOBean).LoadToForm(form);
                            // Any mode other than add switches to update so the changed code
                            // counts as an edit.
                            if(form.Mode!=BoFormMode.fm_ADD_MODE)form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (chooseFromListEvent.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IResourceCosting documentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Costing);
                        (documentBean as UIUDOBean).LoadFromForm(form);

                        // The list's "U_CostCode" column maps to the bean's U_CostCategoryCode,
                        // the same pairing used in the join in GetSqlQuery.
                        documentBean.U_CostCategoryCode = (string)chooseFromListEvent.SelectedObjects.GetValue("U_CostCode", 0);

                        (documentBean as UIUDOBean).LoadToForm(form);
                        // Unlike the resource-code branch, both add and find mode are left
                        // unchanged here.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError
                    (exception.Message, true, exception);
            }
        }
        [Log]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                //ClearResourceName
                try
                {
                    // On every form status change the resource name field is cleared. Any failure,
                    // such as a missing data source, is ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = String.Empty;
                }
                catch
                {
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        [Log]
        public override void OnDataSelectionAfter(string FormUid, System.Collections.Generic.SortedList<int, System.Collections.Generic.Dictionary<string, object>> data)
        {
            try
            {
                // The handler proceeds only when the selector holder still has a form UID and the
                // target form is a resource costing form. The form is looked up again by UID for
                // use below.
                if (!string.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
                {
                    Form sboForm = ConnectionHolder.Application.Forms.Item(FormUid);

                    try
                    {
                        sboForm.Freeze(true);
                        if (data.Count > 0)
                        {
                            // Only the first entry of the sorted list (the lowest key) is used,
                            // and its "Code" column identifies the record to open.
                            if (data[data.Keys[0]].Count > 0)
                            {
                                string code = (string)data[data.Keys[0]]["Code"];


                                if (!string.IsNullOrEmpty(code))
                                {
                                    // The chosen record is loaded into the existing form rather
                                    // than a new one.
                                    FormOpener.OpenMasterDataForm(sboForm, code, ObjectTypes.Costing);

                                    SAPbouiCOM.Item item = sboForm.Items.Item("RctCstMtx");
                                    // Cost category "000" makes the matrix read-only unless
                                    // editing is enabled. Every other category leaves it editable.
                                    // SetCostsMatrix receives the same flag as the editable
                                    // attribute.
                                    if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000"
                                        && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                                    {
                                        item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                                                    BoModeVisualBehavior.mvb_False);
                                        ResourceCostingGuiTools.SetCostsMatrix(sboForm, false);
                                    }
                                    else
                                    {
                                        item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                                                    BoModeVisualBehavior.mvb_True);
                                        ResourceCostingGuiTools.SetCostsMatrix(sboForm, true);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                        StatusBarTools.DisplayErrorMessage(exception.Message);
                    }
                    finally
                    {
                        // The selector's static state is disposed in finally, so the next find
                        // starts clean whether or not opening the record succeeded.
                        sboForm.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Events from any other form type are not handled here.
                return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current directory, not the assembly's
                // location, so a different working directory changes which file is read.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetSqlQuery(Form form)
        {
            
            // A null form or another form type yields an empty string, which becomes the
            // selector's DataTable.
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
            {
                return "";
            }

            string value = (form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;
            if (!string.IsNullOrEmpty(value))
            {
                // Asterisks are removed anywhere in the text and single quotes are doubled before
                // the value is placed inside the LIKE literal, which matches by prefix. For
                // example, "AB*" becomes LIKE 'AB%', and O'K becomes LIKE 'O''K%'.
                value = value.Replace("*", "");
                value = value.Replace("'", "''");
            }

            // On MSSQL, identifiers are quoted with brackets. Every other database type falls
            // through to the double-quoted form below, which returns the same five columns.
            if (ConnectionHolder.DbType == DatabaseType.MSSQL)
            {
                return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", value);
            }

            return string.Format(@"SELECT RscCost.""Code"", RscCost.""U_RscCode"", Rsc.""U_RscName"", RscCost.""U_CostCategoryCode"", CostCat.""U_CostName"" FROM ""@DORBEFEN_ORCT"" RscCost INNER JOIN ""@DORBEFEN_ORSC"" Rsc ON RscCost.""U_RscCode"" = Rsc.""U_RscCode"" INNER JOIN ""@DORBEFEN_OCCT"" CostCat ON RscCost.""U_CostCategoryCode"" = CostCat.""U_CostCode"" WHERE RscCost.""U_RscCode"" LIKE '{0}%'", value);
        }
    }
}
