/*
 * Drives the resource costing form (type DORBEFEN_RscCost). It opens linked master data forms and
 * replaces the find-mode lookup with a data selector fed by a SQL query built for the current
 * database type. Choose-from-list picks and validated edits go through the same round trip: a
 * fresh resource costing object is loaded from the form, changed if needed, and written back with
 * LoadToForm. The "Load" user data source works as a counter of matrix loads to suppress. The
 * static DataSelectorForm settings are filled before the selector opens and are disposed in
 * OnDataSelectionAfter once a row is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// Binds this handler to the DORBEFEN_RscCost form type.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize info from the form's XML definition, then lists the item UIDs whose
        /// changes make OnValidateAfter reload the form: the header resource code text box and the
        /// costs matrix.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();
            // Only UIDs in this list pass the filter in OnValidateAfter, so a control added here
            // gets its edits refreshed through the business object.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        /// <summary>
        /// Otwiera formularze danych podstawowych z linków zasobu i kategorii kosztów
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Informacja o obecnym zdarzeniu</param>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            // Both link buttons follow one pattern: read the current codes from the form into a
            // new document, cancel the default link handling, then open the matching master data
            // form.
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IResourceCosting oResource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_othr);
                    (oResource as UIUDOBean).LoadFromForm(form);
                    // Bubbling is cancelled before the code is checked, so with an empty resource
                    // code the click does nothing at all.
                    SetBubbleEvent(false);

                    if (!string.IsNullOrEmpty(oResource.DS_ResourceTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", oResource.DS_ResourceTableCode, ObjectTypes.dorbefen_Resource, false);

                }
                catch (Exception ex)
                {
                    // Errors are registered and shown instead of rethrown, so a failed open leaves
                    // the costing form usable.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IResourceCosting oResource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_othr);
                    (oResource as UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);

                    // An empty cost category code opens nothing, the same as an empty resource
                    // code in the branch above.
                    if (!string.IsNullOrEmpty(oResource.DS_CostCategoryTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", oResource.DS_CostCategoryTableCode, ObjectTypes.dorbefen_CostCategory, false);

                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        /// <summary>
        /// Zdarzenie wyzwalane przed załadowaniem matrycy - zmniejsza o jeden wartość zmiennej odpowiedzialnej za odświezenie matrycy
        /// </summary>
        /// <param name="FormUID">ID formularza</param>
        /// <param name="itemEvent">Informacje o wydarzeniu</param>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // A positive counter cancels this load and lowers the count by one, e.g. a value
                // of 2 cancels the next two loads and lets the third run. A missing or non-numeric
                // value throws, the empty catch swallows it, and the load goes ahead.
                int lValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (lValue > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (lValue - 1).ToString();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// ChooseFromList dla pola Code
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Informacja o obecnym zdarzeniu</param>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                String sCFL_ID = oCFLEvento.ChooseFromListUID;
                // The UID "-1" is handled the same way as the header resource code list.
                if (sCFL_ID == "CFL_Hdr_RscCode" || sCFL_ID == "-1")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    // Only find mode is replaced with the data selector; in other modes the
                    // standard choose-from-list runs unchanged.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        // These static settings must be in place before Dispatch loads the
                        // selector form; the chosen row comes back through OnDataSelectionAfter.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[] { false };
                        DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn") };
                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                        // Cancels the standard list so only the data selector is shown.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Validacja z tabeli związanej z matrycą kosztów obciążenia zasobu i tabelą Header wzoru kosztów
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Informacja o obecnym zdarzeniu</param>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // The ItemChanged check means a validate event without an actual edit does not reload
            // the form.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCosting activeDataRowBO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_othr) as IResourceCosting;
                try
                {
                    // Freezing hides the redraw during the round trip; the finally block unfreezes
                    // the form even when loading fails.
                    form.Freeze(true);

                    (activeDataRowBO as UIUDOBean).LoadFromForm(form);
                    (activeDataRowBO as UIUDOBean).LoadToForm(form);

                }
                catch (Exception ex)
                {
                    // The error is shown on the status bar and also registered, and the form keeps
                    // whatever it held before the failed refresh.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Inicjalizacja obecnych wymiarów formularza
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the XML file must sit
            // under UI\Forms\Custom\Costing\ResourceCosting relative to wherever the add-on runs.
            formresizer = new FormResizeInfo(String.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml"));

        }

        /// <summary>
        /// Po załadowaniu formularza
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Informacja o obecnym zdarzeniu</param>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Po ustawieniu nowych wymiarów formularza, dostosowuje ramkę grupy na podstawie rozmiaru matrycy
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Informacja o obecnym zdarzeniu</param>
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item frame = items.Item("Rectangle");
            SAPbouiCOM.Item mtx = items.Item("RctCstMtx");
            try
            {
                // The frame keeps a 12-unit margin around the matrix, e.g. a 400 by 200 matrix
                // gives a 412 by 212 frame.
                frame.Width = mtx.Width + 12;
                frame.Height = mtx.Height + 12;
            }
            finally
            {
                // The COM objects taken above, the form included, are released in reverse order
                // inside finally, so they are freed even if setting a size throws.
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(frame);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// ChooseFromList after dla pola Code
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Informacja o obecnym zdarzeniu</param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // A cancelled list returns no selected rows, and then the form is left untouched.
                if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        IResourceCosting oRow = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_othr);
                        (oRow as UIUDOBean).LoadFromForm(form);

                        IResourceCosting nextRow = oRow;
                        // Only the first selected row is used; its U_RscCode value replaces the
                        // resource code in the object loaded from the form.
                        nextRow.U_RscCode = oCFLEvento.SelectedObjects.GetValue("U_RscCode", 0);
                        (nextRow as UIUDOBean).LoadToForm(form);

                        // An added document stays in add mode; any other mode, find mode included,
                        // is switched to update so the change can be saved.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        IResourceCosting oRow = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_othr);
                        (oRow as UIUDOBean).LoadFromForm(form);

                        IResourceCosting nextRow = oRow;
                        // The cost category list supplies its code in U_CostCode, which is stored
                        // in the object's U_CostCategoryCode.
                        nextRow.U_CostCategoryCode = oCFLEvento.SelectedObjects.GetValue("U_CostCode", 0);
                        (nextRow as UIUDOBean).LoadToForm(form);

                        // Unlike the resource branch, this one leaves find mode as it is, as well
                        // as add mode.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Po zmianie stanu formularza przypisuje "" dane z tabeli przeglądu zasobów do tabeli przechowywującej dane wprowadzone przez użytkownika
        /// </summary>
        /// <param name="menuEvent">Informacja o obecnym zdarzeniu</param>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // The ORCTRscNm field is cleared on every status change; if the data source is
                // missing, the error is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = String.Empty;
            }
            catch
            { }

        }

        /// <summary>
        /// Zwraca zapytanie SQL dla listy wyboru kosztów zasobów
        /// </summary>
        /// <param name="form">Formularz</param>
        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            // Returns an empty query for a null form or one of another type.
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
                return "";

            string codeField = (form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;

            // Asterisks are dropped and single quotes doubled so the typed code fits inside the
            // SQL string literal, e.g. "AB*" becomes "AB" and gives LIKE 'AB%'. An empty code
            // gives LIKE '%', which lists every record.
            if (!string.IsNullOrEmpty(codeField))
                codeField = codeField.Replace("*", "").Replace("'", "''");

            // SQL Server gets bracketed identifiers; every other database type gets the same query
            // with double-quoted identifiers.
            if (ConnectionHolder.DbType == DatabaseType.SQLServer)
                return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", codeField);
            else
                return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", codeField);
        }

        /// <summary>
        /// Runs after a row is picked in the data selector: it opens that record in this form and
        /// then sets whether the costs matrix can be edited.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<String, Object>> data)
        {
            // Acts only while a data selector session is active and the target form is a resource
            // costing form, so selections made for other forms are ignored.
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // Only the entry with the lowest key is read, and only if it holds any
                    // columns.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        String code = data[data.Keys[0]]["Code"] as String;
                        if (!String.IsNullOrEmpty(code))
                        {
                            // Loads the record with the chosen Code into this form before the
                            // matrix settings below are applied.
                            FormOpener.OpenMasterDataForm(form, code, ObjectTypes.dorbefen_othr);

                            SAPbouiCOM.Item matrix = form.Items.Item("RctCstMtx");
                            // Cost category "000" makes the matrix read-only unless
                            // ResourceCostingGuiTools reports editing as enabled; every other
                            // category makes it editable.
                            if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                matrix.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                                ResourceCostingGuiTools.SetCostsMatrix(form, false);
                            }
                            else
                            {
                                matrix.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                                ResourceCostingGuiTools.SetCostsMatrix(form, true);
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
                    // The selector state is disposed in finally, so the next find starts with
                    // fresh settings even after an error.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to events raised by the DORBEFEN_RscCost form type.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }
    }
}
