/*
 * Handles the UI events of the item ingredient data form and keeps its header fields, matrices and
 * certificate grid in step with an ingredient document. Most handlers use the same round trip:
 * they create an empty document through the factory, read the whole form into it with
 * LoadFromForm, change it, and write it back with LoadToForm while the form is frozen. They then
 * move the form to update mode unless it is in add mode. List selections and link buttons fill
 * lines or open related master data forms. The revision picker goes through a data selector form
 * whose result comes back in OnDataSelectionAfter, and a "Load" user data source counts matrix
 * load events to suppress.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Resources.ItemDetails;
using CylaLia.Core.UI.FileDialogs;
using System.Windows.Input;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Tools.RoutingOperationUtils;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    /// <summary>
    /// Event handler for the item ingredient data form. It reacts only to events whose form type is
    /// DORBEFEN_ItmIgdData and keeps the form and its ingredient document in step.
    /// </summary>
    [Core.UI.Attributes.EnableEvent("DORBEFEN_ItmIgdData")]
    class ItemIngredientDataEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Fills the inherited list of control IDs. When the value of one of these controls
        /// changes, OnValidateAfter refreshes the whole form.
        /// </summary>
        public ItemIngredientDataEventHandler()
            : base()
        {
            // Lookups go through List.Contains, so the order of the entries has no effect.
            validatingControls = new System.Collections.Generic.List<string>();
            validatingControls.Add("tbxItmCde");
            validatingControls.Add("mtxAlg");
            validatingControls.Add("mtxClass");
            validatingControls.Add("mtxSpec");
            validatingControls.Add("mtxNut");
            validatingControls.Add("mtxNut");
            validatingControls.Add("tbxKCal");
        }

        /// <summary>
        /// Filters on the form's string type, so an event from any form whose FormTypeEx is not
        /// DORBEFEN_ItmIgdData returns false here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_ItmIgdData";

        /// <summary>
        /// Tab items set the folder and pane level, mapped in order: tabIgd 1, tabNut 2, tabAlg 3,
        /// tabCert 4, tabSpec 5. btnCalc runs a rollup on a document built from the form.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tabIgd")
                ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
            if (itemEvent.ItemUID == "tabNut")
                ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
            if (itemEvent.ItemUID == "tabAlg")
                ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 3, true);
            if (itemEvent.ItemUID == "tabCert")
                ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 4, true);
            if (itemEvent.ItemUID == "tabSpec")
                ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 5, true);
            // Rollup is called on the document read from the form. Only a true result writes the
            // document back and flags the form as changed, so a false result leaves the form as it
            // was.
            if (itemEvent.ItemUID == "btnCalc")
            {
                // An empty first argument and no load from the database: the form alone supplies
                // the data.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                try
                {
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    if (doc.Rollup())
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        (doc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                        // Update mode marks the record as changed so the new values can be saved.
                        // Add mode is left alone because the record does not exist yet.
                        if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    // Runs whether Rollup returns, fails or throws, so an exception cannot leave
                    // the form frozen. The exception itself still reaches the caller, because
                    // there is no catch block.
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }
        /// <summary>
        /// CFL_REV is intercepted before its standard list opens. A data selector filled with the
        /// header item's revisions is shown instead. Bubbling is stopped in both branches, so the
        /// standard list never appears, even when the item code is empty.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_REV")
            {
                // Row 0 of the header data source holds the item code. Revisions can only be
                // listed once an item is chosen.
                var itemCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIID").GetValue("U_ItemCode", 0);
                if (string.IsNullOrEmpty(itemCode))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemIgdData_ItemCode_Empty");
                }
                else
                {
                    // The form UID and data table are set before the selector form is dispatched
                    // and loaded, so it has both when it loads. OnDataSelectionAfter later
                    // receives the chosen rows.
                    DataSelectorForm.FormUid = FormUID;
                    var dataSource = new QueryManager();
                    // The query text comes from the resource GetItemRevisions and gets the item
                    // code as the ItemCode parameter. The prepared result becomes the selector's
                    // data table.
                    dataSource.CommandText = QueryResourceManager.GetResurce("GetItemRevisions");
                    dataSource.AddParameter("ItemCode", itemCode);
                    DataSelectorForm.DataTable = dataSource.GetPreparedSQL();
                    var form = Core.UI.Forms.FormDispatcher.Dispatch("DataSelector");
                    form.LoadForm();
                }
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Dispatches on the choose-from-list ID. It returns early in find mode, so search criteria
        /// typed into the form are not overwritten, and when the selection table is null.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_FIND_MODE)
                return;
            var chooseFromListEvent = itemEvent.CFL_Event;
            var dt = chooseFromListEvent.SelectedObjects;
            if (dt == null)
                return;
            var cflId = chooseFromListEvent.ChooseFromListUID;
            // CFL_ITM writes only the first selected row. It sets the item code and its default
            // revision in the header, fills the unbound name and unit fields, then refreshes the
            // form so the rest of the document is rebuilt around the new header.
            if (cflId == "CFL_ITM")
            {
                var itemCode = dt.GetValue("ItemCode", 0).ToString();
                var itemName = dt.GetValue("ItemName", 0).ToString();
                var revision = string.Empty;
                // The return value, not the out parameter, is what goes into U_Revision below.
                var defaultRevision = ItemDetails.GetDefaultRevisionForItem("", itemCode, out revision);
                itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_ItemCode", 0, itemCode);
                itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_Revision", 0, defaultRevision);
                // Name and inventory unit are read from OITM by item code into the user data
                // sources ItmNme and ItmUoM. These are display values and are not fields of the
                // header data source.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItmNme").ValueEx = MasterDataHelper.GetMasterDataSingleValue("", "OITM", "ItemName", "ItemCode", itemCode);
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItmUoM").ValueEx = MasterDataHelper.GetMasterDataSingleValue("", "OITM", "InvntryUom", "ItemCode", itemCode);
                if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                RefreshForm(itemEvent.CurrentForm);
            }
            // CFL_IGD positions on the matrix row the list was opened from. Row is 1-based, so row
            // 3 becomes line index 2. Then, for each selected row, it sets U_IgdCode and calls
            // Add, so picking three codes makes three calls to Add.
            if (cflId == "CFL_IGD")
            {
                IItemIngredientData doc =
                   UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    doc.Ingredients.SetCurrentLine(chooseFromListEvent.Row - 1);
                    // SelectedObjects is the same table as dt, so the bound is its row count.
                    for (var i = 0; i < chooseFromListEvent.SelectedObjects.Rows.Count; i++)
                    {
                        var code = dt.GetValue("U_Code", i).ToString();
                        doc.Ingredients.U_IgdCode = code;
                        doc.Ingredients.Add();
                    }
                    (doc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                    if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                catch (Exception e)
                {
                    // The error is shown on the status bar and registered, but not rethrown, so
                    // the event still completes. The finally block then unfreezes the form.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            // Same pattern as CFL_IGD, applied to the allergen lines and U_AlgCode.
            if (cflId == "CFL_ALG")
            {
                IItemIngredientData doc =
                   UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    // Row is 1-based and the document lines are 0-based, hence the minus one.
                    doc.Allergens.SetCurrentLine(chooseFromListEvent.Row - 1);
                    for (var i = 0; i < dt.Rows.Count; i++)
                    {
                        var code = dt.GetValue("U_Code", i).ToString();
                        doc.Allergens.U_AlgCode = code;
                        doc.Allergens.Add();
                    }
                    (doc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                    if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            // Same pattern as CFL_IGD, applied to the nutrient lines and U_NutCode.
            if (cflId == "CFL_NUT")
            {
                IItemIngredientData doc =
                   UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    doc.Nutrients.SetCurrentLine(chooseFromListEvent.Row - 1);
                    for (var i = 0; i < dt.Rows.Count; i++)
                    {
                        var code = dt.GetValue("U_Code", i).ToString();
                        doc.Nutrients.U_NutCode = code;
                        doc.Nutrients.Add();
                    }
                    (doc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                    if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            // Same pattern, storing each selected CardCode in U_BPCode of the specification lines.
            // This branch has no freeze and no try block, so an exception here goes straight to
            // the caller.
            if (cflId == "CFL_SPEC_BP_CODE")
            {
                var form = itemEvent.CurrentForm;
                IItemIngredientData doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                (doc as UIUDOBean).LoadFromForm(form);

                doc.Specifications.SetCurrentLine(chooseFromListEvent.Row - 1);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var code = itemEvent.CFL_Event.SelectedObjects.GetValue("CardCode", i).ToString();
                    doc.Specifications.U_BPCode = code;
                    doc.Specifications.Add();
                }
                (doc as UIUDOBean).LoadToForm(form);
                if (form.Mode != BoFormMode.fm_ADD_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            if (cflId == "CFL_ClassCode")
            {
                Form frm = itemEvent.CurrentForm;
                try
                {
                    var selectedObjects = itemEvent.CFL_Event.SelectedObjects;
                    var noOfselectedObjects = itemEvent.CFL_Event.SelectedObjects.Rows.Count;
                    frm.Freeze(true);

                    var doc =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;

                    (doc as UIUDOBean).LoadFromForm(frm);

                    for (int i = 0; i < noOfselectedObjects; i++)
                    {
                        // Only the first selected code replaces the clicked line. The later ones
                        // are appended.
                        if (i == 0)
                        {
                            doc.Classifications.SetCurrentLine(chooseFromListEvent.Row - 1);
                        }
                        else
                        {
                            // Count - 1 is the last existing line. The emptiness check keeps the
                            // code from adding a second blank line after an empty one.
                            doc.Classifications.SetCurrentLine(doc.Classifications.Count - 1);
                            if (!string.IsNullOrEmpty(doc.Classifications.U_ClassCode))
                                doc.Classifications.Add();
                        }

                        doc.Classifications.U_ClassCode = selectedObjects.GetValue("U_Code", i).ToString();
                    }

                    (doc as UIUDOBean).LoadToForm(frm);

                    // After the lines are written back, certificates are loaded for the clicked
                    // classification line. itemEvent.Row - 1 turns the 1-based matrix row into a
                    // line index.
                    ItemIngredientDataFormHelper.LoadCertificatesForSelectedLines(doc, itemEvent.CurrentForm, itemEvent.Row - 1, false);

                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            // Only the first selected row is used. An empty code leaves the header unchanged.
            if (cflId == "CFL_IgdCategory")
            {
                string category = dt.GetValue("U_Code", 0).ToString();
                if (!string.IsNullOrEmpty(category))
                {
                    var form = itemEvent.CurrentForm;
                    form.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_Category", 0, category);
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            // The selected code fetches the template by its code and is stored in U_IgdTmpl of a
            // document read from the form. Writing that document back updates the form.
            if (cflId == "CFL_IgdTmpl")
            {
                string category = dt.GetValue("U_Code", 0).ToString();
                if (!string.IsNullOrEmpty(category))
                {
                    var form = itemEvent.CurrentForm;
                    IIngredientTemplate doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGT) as IIngredientTemplate;
                    doc.GetByTmplCode(category);
                    IItemIngredientData item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                    (item as UIUDOBean).LoadFromForm(form);
                    item.U_IgdTmpl = category;
                    (item as UIUDOBean).LoadToForm(form);
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            // Writes the code and its OCRD CardName into the dtCerts data table at itemEvent.Row.
            // The row is used as given, whereas the matrix handlers subtract one. An empty code
            // changes nothing.
            if (cflId == "CFL_CERT_BP_CODE")
            {
                Form frm = itemEvent.CurrentForm;

                var bpCode = itemEvent.CFL_Event.SelectedObjects.GetValue("CardCode", 0).ToString();
                if (!string.IsNullOrEmpty(bpCode))
                {
                    var bpName = MasterDataHelper.GetMasterDataSingleValue(string.Empty, "OCRD", "CardName", "CardCode", bpCode);
                    var dataTable = frm.DataSources.DataTables.Item("dtCerts");
                    dataTable.SetValue("colBpCode", itemEvent.Row, bpCode);
                    dataTable.SetValue("colBpName", itemEvent.Row, bpName);

                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }

        }
        /// <summary>
        /// The form is refreshed only when the value changed and the control is in the list from
        /// the constructor. AddNewCertificateLine runs after every validate event, whichever item
        /// raised it.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                RefreshForm(frm);

            ItemIngredientDataFormHelper.AddNewCertificateLine(itemEvent.CurrentForm);
        }
        /// <summary>
        /// A round trip with no change in between, so whatever LoadFromForm and LoadToForm derive
        /// is recomputed on the form. Errors are reported and registered, not thrown, and the form
        /// is always unfrozen.
        /// </summary>
        private static void RefreshForm(Form form)
        {
            var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData;
            try
            {
                form.Freeze(true);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Uses the "Load" user data source as a counter of matrix load events to cancel. While it
        /// is above zero, each event is stopped and the counter drops by one. For example, a value
        /// of 2 cancels the next two loads and lets the third through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            try
            {
                var currentLoading = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                if (currentLoading > 0)
                {
                    SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (currentLoading-1).ToString();
                }
            }
            catch (Exception)
            {
                // Any failure, such as a value that is not a number, ends the handler silently and
                // lets the load go ahead.
                return;
            }
        }
        /// <summary>
        /// Handles the result of the revision selector. It acts only when the holder has a form
        /// UID, the form found by FormUid has this form type, and exactly one row was chosen. With
        /// zero or several rows nothing is set and the selector objects are not disposed.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                if (form.TypeEx == "DORBEFEN_ItmIgdData")
                {
                    if (data.Count == 1)
                    {
                        // With Count equal to 1, Keys[0] is the only key. That row's U_Code
                        // becomes the header revision.
                        var revision = data[data.Keys[0]]["U_Code"].ToString();
                        form.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_Revision", 0, revision);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        // Both selector objects are disposed only after a single revision has been
                        // applied.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// For four code columns, the document is read from the form and the code on the clicked
        /// line is looked up. A non-empty code opens that code's master data form and stops
        /// bubbling. An empty line lets the standard link behaviour run.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "colIgdCode")
            {
                IItemIngredientData doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                // Row is 1-based, so the line index is Row - 1.
                doc.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                if (!string.IsNullOrEmpty(doc.Ingredients.U_IgdCode))
                {
                    // The stored ingredient code is mapped to the record code of @DORBEFEN_OIMD
                    // before the form is opened.
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIMD","U_Code", doc.Ingredients.U_IgdCode), ObjectTypes.DORBEFEN_IGD, false);
                    SetBubbleEvent(false);
                }
            }
            // Allergen code: the code is looked up in @DORBEFEN_OALG by U_Code and the
            // DORBEFEN_IDTALG form is opened.
            if (itemEvent.ColUID == "colAlgCde")
            {
                IItemIngredientData doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                doc.Allergens.SetCurrentLine(itemEvent.Row - 1);
                if (!string.IsNullOrEmpty(doc.Allergens.U_AlgCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OALG", "U_Code", doc.Allergens.U_AlgCode), ObjectTypes.DORBEFEN_IALG, false);
                    SetBubbleEvent(false);
                }
            }
            // Nutrient code: the code is looked up in @DORBEFEN_ONUT by U_Code and the
            // DORBEFEN_IDTNUT form is opened.
            if (itemEvent.ColUID == "colNutCde")
            {
                IItemIngredientData doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                doc.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                if (!string.IsNullOrEmpty(doc.Nutrients.U_NutCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ONUT", "U_Code", doc.Nutrients.U_NutCode), ObjectTypes.DORBEFEN_INUT, false);
                    SetBubbleEvent(false);
                }
            }
            // Classification code: the code is looked up in @DORBEFEN_OICS by U_Code and the
            // DORBEFEN_IDTCSS form is opened.
            if (itemEvent.ColUID == "colClsCde")
            {
                IItemIngredientData doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                doc.Classifications.SetCurrentLine(itemEvent.Row - 1);
                if (!string.IsNullOrEmpty(doc.Classifications.U_ClassCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OICS", "U_Code", doc.Classifications.U_ClassCode), ObjectTypes.DORBEFEN_ICSS, false);
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// A non-empty selection in cmbDayInt triggers the same refresh round trip as RefreshForm,
        /// with the same error reporting. An empty selected value does nothing.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "cmbDayInt" && !string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item("cmbDayInt").Specific as ComboBox).Selected.Value))
            {
                IItemIngredientData doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    (doc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Double-clicking the colCerAtt cell of grdCerts either opens the stored attachment or
        /// attaches a new file. Nothing happens without a company attachment folder.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "colCerAtt")
            {
                var attachmentPath = ConnectionHolder.Company.AttachMentPath;
                if (string.IsNullOrEmpty(attachmentPath))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                    return;
                }

                var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                var currentValue = dataTable.GetValue("colCerAtt", itemEvent.Row);
                // When the cell holds a path and the left Ctrl check is false, the file is opened.
                // An empty cell, or Ctrl held down, leads to picking a new file instead.
                if (!string.IsNullOrEmpty(currentValue) && !Keyboard.isKeyPressed(Key.LeftCtrl))
                {
                    // A stored path whose file no longer exists is ignored, and nothing else is
                    // shown.
                    if (File.Exists(currentValue))
                    {
                        var startInfo = new ProcessStartInfo(currentValue);
                        var proc = new Process();
                        proc.StartInfo = startInfo;

                        // The process starts on a separate thread, so this event handler returns
                        // without waiting for the launch.
                        var threadProcess = new Thread(() => { proc.Start(); });
                        threadProcess.Start();
                    }
                }
                else
                {
                    var selectedFile = FileDialog.ShowFileDialog();
                    if (!string.IsNullOrEmpty(selectedFile))
                    {
                        // Only the file name is kept and placed in the attachment folder. For
                        // example, folder A and the picked file report.pdf give A\report.pdf, and
                        // an existing file with that name is overwritten. The copied path, not the
                        // original one, is stored in the grid.
                        var destPath = Path.Combine(attachmentPath, Path.GetFileName(selectedFile));
                        File.Copy(selectedFile, destPath, true);
                        ItemIngredientDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, destPath);
                        SetBubbleEvent(false);
                    }

                    // Runs even when the file dialog returned nothing, so cancelling still marks
                    // an OK-mode form as changed.
                    var frm = itemEvent.CurrentForm;
                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        /// <summary>
        /// Handles a click on a classification matrix row, the main button "1", and four header
        /// link buttons. Most link branches stop bubbling; lnkItmCde does so only when a bill of
        /// materials was opened.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
            {
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                    // ReSharper disable once SuspiciousTypeConversion.Global
                    (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    // SaveCertificates runs before LoadCertificatesForSelectedLines, so whatever
                    // it takes from the form is collected before the grid is reloaded for the
                    // clicked line. The document is written back to the form last.
                    ItemIngredientDataFormHelper.SaveCertificates(doc, itemEvent.CurrentForm, false);
                    ItemIngredientDataFormHelper.LoadCertificatesForSelectedLines(doc, itemEvent.CurrentForm, itemEvent.Row - 1, false);
                    // ReSharper disable once SuspiciousTypeConversion.Global
                    (doc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            // Runs before the press on item "1" and only in update or add mode, so certificate
            // data is put into the document and back onto the form before the press goes on. The
            // true flag differs from the row click above.
            if (itemEvent.ItemUID == "1")
            {
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                        // ReSharper disable once SuspiciousTypeConversion.Global
                        (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                        ItemIngredientDataFormHelper.SaveCertificates(doc, itemEvent.CurrentForm, true);
                        // ReSharper disable once SuspiciousTypeConversion.Global
                        (doc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }

            // Only the header is read, using the "header" argument. The bill of materials opens
            // only when one exists for the item and revision. Otherwise the press bubbles as
            // usual.
            if (itemEvent.ItemUID.Equals("lnkItmCde"))
            {
                var form = itemEvent.CurrentForm;
                IItemIngredientData doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                (doc as UIUDOBean).LoadFromForm(form, "header");
                string itemCode = doc.U_ItemCode;
                string revision = doc.U_Revision;
                if (!string.IsNullOrEmpty(itemCode))
                {
                    if (CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.BillOfMaterialExists(string.Empty, itemCode, revision, false))
                    {
                        FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                        SetBubbleEvent(false);
                    }
                }
            }
            // The revision link opens the DORBEFEN_1 form for the record found in @DORBEFEN_OIDT
            // by item code. Bubbling stops even when no item code is set.
            if (itemEvent.ItemUID.Equals("lnkRev"))
            {
                var form = itemEvent.CurrentForm;
                IItemIngredientData doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                (doc as UIUDOBean).LoadFromForm(form, "header");
                string itemCode = doc.U_ItemCode;
                if (!string.IsNullOrEmpty(itemCode))
                {
                    var code = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIDT", "U_ItemCode", itemCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", code, ObjectTypes.DORBEFEN_IDT, false);
                }
                SetBubbleEvent(false);
            }
            // The template link looks up the header template code in @DORBEFEN_OIGT and opens
            // DORBEFEN_IDTIGT. Bubbling stops in every case.
            if (itemEvent.ItemUID.Equals("lnkTmpl"))
            {
                var form = itemEvent.CurrentForm;
                IItemIngredientData doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                (doc as UIUDOBean).LoadFromForm(form, "header");
                string tmplCode = doc.U_IgdTmpl;
                if (!string.IsNullOrEmpty(tmplCode))
                {
                    var code = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIGT", "U_Code", tmplCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGT", code, ObjectTypes.DORBEFEN_OIGT, false);
                }
                SetBubbleEvent(false);
            }
            // The category link looks up the header category in @DORBEFEN_OIGC and opens
            // DORBEFEN_IDTIGC. Bubbling stops in every case.
            if (itemEvent.ItemUID.Equals("lnkCat"))
            {
                var form = itemEvent.CurrentForm;
                IItemIngredientData doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IIGD) as IItemIngredientData;
                (doc as UIUDOBean).LoadFromForm(form, "header");
                string catCode = doc.U_Category;
                if (!string.IsNullOrEmpty(catCode))
                {
                    var code = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIGC", "U_Code", catCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", code, ObjectTypes.DORBEFEN_OIGC, false);
                }
                SetBubbleEvent(false);
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Every data load clears the certificate grid, so rows from the record shown before do not
        /// carry over. The grid is filled again when a classification row is pressed or picked.
        /// </summary>
        public override void OnFormDataLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            ItemIngredientDataFormHelper.ClearCertificates(itemEvent.CurrentForm);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
