/*
 * Builds and refreshes the right-click menu of the bill-of-materials form "DORBEFEN_OBOMCode". The
 * constructor registers menu items with a ContextMenuManager, and each item carries a predicate
 * that decides from the form, udo and click whether it is enabled. OnRightClickBefore has the
 * manager evaluate those items, adds matrix and data-duplication entries, stores the clicked row
 * and then finalizes the menu. OnRightClickAfter passes control back to the same manager. The
 * substitutes predicate also records the clicked matrix row per form in a static dictionary shared
 * by all instances.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    internal partial class BillOfMaterialsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// One manager holds every item registered in the constructor and is driven by both
        /// right-click handlers.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        /// <summary>
        /// Runs once per type, so every instance shares the same menu ids and the same row
        /// dictionary, which starts with capacity 1 and grows as more forms are added.
        /// </summary>
        static BillOfMaterialsContextMenuInitializer()
        {
            SubstitutesSubMenuId = "DORBEFEN_SITMNU";
            EditSubstitutesMenuId = "DORBEFEN_BomSubMenu";
            SubstitutesReportMenuId = "DORBEFEN_RepSubMenu";
            SubstitutesRowNumbers = new Dictionary<string, Tuple<string, int>>(1);
        }

        /// <summary>
        /// Each Add call pairs a menu item with the predicate that enables it. The submenu is
        /// registered before its two children, which name its id as their parent.
        /// </summary>
        public BillOfMaterialsContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);

            _contextMenuManager.Add(
                new ContextMenuItem(
                    "CT_OpenTechnology",
                    "DORBEFEN_OBOMCode_Open_Technology",
                    ContextMenuType.String,
                    ContextMenuItemType.Static,
                    IsOpenTechnologyMenuItemEnabled), 0);

            _contextMenuManager.Add(

                new ContextMenuItem(
                    "DORBEFEN_CostedBOM",
                    "DORBEFEN_CostedBOM",
                    ContextMenuType.String,
                    ContextMenuItemType.Static,
                    IsCostedBOMEnabled), 1);

            _contextMenuManager.Add(

                new ContextMenuItem(
                    "DORBEFEN_CostCompare",
                    "DORBEFEN_CostCompare",
                    ContextMenuType.String,
                    ContextMenuItemType.Static,
                    IsCostsCompareEnabled), 1);

            // AlwaysTrue keeps the submenu header enabled, while each child applies
            // IsSubstituteEnabled itself.
            _contextMenuManager.Add(

                new ContextMenuItem(
                    SubstitutesSubMenuId,
                    "DORBEFEN_SubstituesSubMenuTitle",
                    ContextMenuType.SubMenu,
                    ContextMenuItemType.Static,
                    AlwaysTrue), 1);

            _contextMenuManager.Add(
                new ContextMenuItem(
                    EditSubstitutesMenuId,
                    EditSubstitutesMenuId,
                    ContextMenuType.String,
                    ContextMenuItemType.Static,
                    IsSubstituteEnabled,
                    SubstitutesSubMenuId), 1);

            _contextMenuManager.Add(
                new ContextMenuItem(
                    SubstitutesReportMenuId,
                    SubstitutesReportMenuId,
                    ContextMenuType.String,
                    ContextMenuItemType.Static,
                    IsSubstituteEnabled,
                    SubstitutesSubMenuId), 2);
        }

        private bool AlwaysTrue(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        /// <summary>
        /// Returns true only when the form is outside add, find, view, print and archive modes, the
        /// click is on Items, CoProducts or Scraps, the header has both an item code and a
        /// revision, and the clicked row has both a child item code and a revision. As a side
        /// effect of returning true, it stores which row was clicked.
        /// </summary>
        private bool IsSubstituteEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE ||
                form.Mode == BoFormMode.fm_FIND_MODE ||
                form.Mode == BoFormMode.fm_VIEW_MODE ||
                form.Mode == BoFormMode.fm_PRINT_MODE ||
                form.Mode == BoFormMode.fm_ARCHIVE_MODE)
            {
                return false;
            }

            if (new List<string> { "Items", "CoProducts", "Scraps" }.Contains(eventInfo.ItemUID) == false)
            {
                return false;
            }
            // Reads the values from a fresh bean loaded from the form, not from the udo passed in,
            // so the checks see what the form currently shows.
            IBillOfMaterial documentBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial);

            documentBean.LoadFromForm(form);

            // Row is one-based, so Row 1 gives index 0, and a click on the header (Row 0) gives -1
            // and disables the item.
            int selectedRowIdx = eventInfo.Row - 1;

            // The upper bound is checked per matrix in the switch below.
            if (selectedRowIdx < 0)
                return false;

            var itemCode = documentBean.U_ItemCode;
            var revision = documentBean.U_Revision;

            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revision))
                return false;

            if (selectedRowIdx < documentBean.Items.Count)
                documentBean.Items.SetCurrentLine(selectedRowIdx);

            string childItemCode = "";
            string childRevision = "";
            switch (eventInfo.ItemUID)
            {
                case "Items":
                    // If Items holds 3 lines and Row is 4, the index is 3, which is not below
                    // Count, so the item is disabled.
                    if (selectedRowIdx < 0 || selectedRowIdx >= documentBean.Items.Count) return false;
                    documentBean.Items.SetCurrentLine(selectedRowIdx);
                    childItemCode = documentBean.Items.U_ItemCode;
                    childRevision = documentBean.Items.U_Revision;
                    break;
                case "CoProducts":

                    if (selectedRowIdx < 0 || selectedRowIdx >= documentBean.CoProducts.Count) return false;
                    documentBean.CoProducts.SetCurrentLine(selectedRowIdx);
                    childItemCode = documentBean.CoProducts.U_ItemCode;
                    childRevision = documentBean.CoProducts.U_Revision;
                    break;
                case "Scraps":
                    if (selectedRowIdx < 0 || selectedRowIdx >= documentBean.Scraps.Count) return false;
                    documentBean.Scraps.SetCurrentLine(selectedRowIdx);
                    childItemCode = documentBean.Scraps.U_ItemCode;
                    childRevision = documentBean.Scraps.U_Revision;
                    break;
            }

            // A row with no item code or no revision has nothing to substitute, so the item stays
            // disabled.
            if (string.IsNullOrEmpty(childItemCode) || string.IsNullOrEmpty(childRevision)) { return false; }

            // Keeps one entry per form UniqueID as a (matrix UID, zero-based row) pair, and a
            // later right-click on the same form overwrites the earlier entry.
            var uid = form.UniqueID;
            var newTuple = Tuple.Create(eventInfo.ItemUID, selectedRowIdx);
            if (SubstitutesRowNumbers.ContainsKey(uid))
                SubstitutesRowNumbers[uid] = newTuple;
            else
                SubstitutesRowNumbers.Add(uid, newTuple);

            return true;
        }

        /// <summary>
        /// Open Technology, Costed BOM and Cost Compare all use this same rule: enabled in every
        /// mode except add and find, which includes view mode.
        /// </summary>
        private bool IsOpenTechnologyMenuItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE;
        }

        private bool IsCostedBOMEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE;
        }

        private bool IsCostsCompareEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE;
        }
        /// <summary>
        /// The steps run in a set order: the manager evaluates its items first, then matrix and
        /// duplication entries are added through its CreationManager, and FinalInitializeMenu runs
        /// last.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx.Equals("DORBEFEN_OBOMCode"))
            {
                var oForm = eventInfo.CurrentForm;
                List<string> acceptedMatrixIds = new List<string>() { "CoProducts", "Items", "Scraps", "Phantoms" };

                _contextMenuManager.BeforeRightClickEx(oForm, eventInfo);
                // Matrix menu entries are offered only on the four accepted matrices and not in
                // view mode. The shared matrix collection is built on the first such click only.
                if (oForm.TypeEx == "DORBEFEN_OBOMCode" && acceptedMatrixIds.Contains(eventInfo.ItemUID) && oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized) MatrixContextMenuManager.InitializeMatrixCollection();
                    MatrixContextMenuManager.InitializeContextMenuEx(oForm.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                // Writes the one-based row into the SelRow data source only when Row is above 0.
                // Unlike the substitute check, this also includes the Phantoms matrix.
                if ((eventInfo.ItemUID == "Items"
                     | eventInfo.ItemUID == "CoProducts"
                     | eventInfo.ItemUID == "Phantoms"
                     | eventInfo.ItemUID == "Scraps") & eventInfo.Row > 0)
                    oForm.DataSources.UserDataSources.Item("SelRow").Value = eventInfo.Row.ToString();

                FormDataDuplicator.InitializeEx(oForm, _contextMenuManager.CreationManager);
                // When the click is in column col_3, the caption of menu "5377" is replaced with
                // the translated DORBEFEN_ListOfRevisions text.
                if (eventInfo.ColUID == "col_3")
                {
                    string listOfRevisionsTitle = Translation.GetTranslatedMessage("DORBEFEN_ListOfRevisions");
                    ConnectionHolder.Application.Menus.Item("5377").String = listOfRevisionsTitle;
                }
                // Runs after every entry for this click has been added.
                _contextMenuManager.FinalInitializeMenu(oForm);

            }
        }
        /// <summary>
        /// Acts only on this form type and hands the form to the manager once the right-click has
        /// been processed.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_OBOMCode")
            {
                var oForm = eventInfo.CurrentForm;

                _contextMenuManager.AfterRightClickEx(oForm);
            }
        }
    }
}
