/*
 * Builds the right-click menu for the form whose type is "DORBEFEN_OperTimeRec". The constructor
 * registers each menu item once, together with a predicate that decides from the form and the
 * click details whether the item is enabled. Before each right click, the form goes to the shared
 * ContextMenuManager, matrix row menus are added in add mode, and the menu is finalized. After the
 * click, the form goes back to the manager. Most predicates read the header's closed flag and the
 * selected row of the "lines" matrix.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    internal class OperationTimeRecordingContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Built once in the constructor and reused for every right click, so the set of registered
        /// items is fixed for the life of this handler.
        /// </summary>
        private ContextMenuManager _contextMenuManager;

        public OperationTimeRecordingContextMenuInitializer()
            : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // Each item gets an id, a second string key, its type settings and an enable
            // predicate; the trailing integer differs per item, and this item and the next both
            // pass 0.
            _contextMenuManager.Add(new ContextMenuItem("_duplicate", "DORBEFEN_DuplicateObjects", ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsEnabled)), 0);

            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_TargDoc", "DORBEFEN_OperTimeRec_Target_Document_Menu_Item", ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsTargetDocumentMenuItemEnabled)), 0);

            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_duplicateRows", "DORBEFEN_OTR_DuplicateRows", ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsDuplicateMenuItemEnabled)), 1);
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_EmplTimeRec", "DORBEFEN_OTR_EmplTimeRec", ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsEmployeeTimeRecordingMenuItemEnabled)), 2);
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_EmplTimeRecOKMode", "DORBEFEN_OTR_EmplTimeRec", ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsEmployeeTimeRecordingMenuItemEnabledForClosedDocument)), 3);
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_ORTReasonOKMode", "DORBEFEN_ORTReasonOKMode", ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenReasonForm)), 4);
        }

        /// <summary>
        /// True in every mode except add and find, such as OK or update mode.
        /// </summary>
        private bool IsEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE;
        }

        /// <summary>
        /// Enabled only when the header is not closed, the form is in add mode, the click hit the
        /// "lines" matrix, a row is selected, and that row has a non-empty U_RscCode.
        /// </summary>
        private bool IsDuplicateMenuItemEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Reads row 0 of the header data source; only the exact value "Y" after trimming
            // counts as closed, so an empty value means open.
            var isClosed = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("U_Closed", 0).Trim() == "Y";
            if (!isClosed && form.Mode == BoFormMode.fm_ADD_MODE)
            {
                if (eventInfo.ItemUID == "lines")
                {
                    // Takes the first selected row in selection order; the matrix numbers rows
                    // from 1, so a result that is not positive means no row is selected.
                    var selectedRow = ((Matrix)form.Items.Item(eventInfo.ItemUID).Specific).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                    if (selectedRow > 0)
                    {
                        // A fresh document object is loaded from the whole form every time the
                        // menu is checked, so the row values come from the form's current, unsaved
                        // state.
                        var otr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                        otr.LoadFromForm(form);
                        // Matrix rows start at 1 but Lines starts at 0, so selected row 3 becomes
                        // SetCurrentLine(2).
                        otr.Lines.SetCurrentLine(selectedRow - 1);
                        if (!string.IsNullOrEmpty(otr.Lines.U_RscCode))
                            return true;
                        return false;
                    }
                    return false;
                }


                return false;
            }
            return false;
        }

        /// <summary>
        /// Uses exactly the same conditions as IsDuplicateMenuItemEnabled, so the duplicate-rows
        /// item and this item are enabled together.
        /// </summary>
        private bool IsEmployeeTimeRecordingMenuItemEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var isClosed = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("U_Closed", 0).Trim() == "Y";
            if (!isClosed && form.Mode == BoFormMode.fm_ADD_MODE)
            {
                if (eventInfo.ItemUID == "lines")
                {
                    var selectedRow = ((Matrix)form.Items.Item(eventInfo.ItemUID).Specific).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                    if (selectedRow > 0)
                    {
                        var otr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                        otr.LoadFromForm(form);
                        otr.Lines.SetCurrentLine(selectedRow - 1);
                        if (!string.IsNullOrEmpty(otr.Lines.U_RscCode))
                            return true;
                        return false;
                    }
                    return false;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// Has no mode or closed check: enabled on the "lines" matrix whenever the selected row has
        /// a resource code and its U_TimeType is Scrap or Rework.
        /// </summary>
        private bool CanOpenReasonForm(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID == "lines")
            {
                var selectedRow = ((Matrix)form.Items.Item(eventInfo.ItemUID).Specific).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                if (selectedRow > 0)
                {
                    var otr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                    otr.LoadFromForm(form);
                    otr.Lines.SetCurrentLine(selectedRow - 1);
                    if (!string.IsNullOrEmpty(otr.Lines.U_RscCode))
                    {
                        if (otr.Lines.U_TimeType == RecordingTimeType.Scrap || otr.Lines.U_TimeType == RecordingTimeType.Rework)
                            return true;
                    }
                    return false;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Enabled in OK mode when the click is on the "lines" matrix and the selected row has a
        /// non-empty U_RscCode; the result does not depend on whether the document is closed.
        /// </summary>
        private bool IsEmployeeTimeRecordingMenuItemEnabledForClosedDocument(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var isClosed = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("U_Closed", 0).Trim() == "Y";
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                if (eventInfo.ItemUID == "lines")
                {
                    var selectedRow = ((Matrix)form.Items.Item(eventInfo.ItemUID).Specific)
                                              .GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                    if (selectedRow > 0)
                    {
                        var otr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                        otr.LoadFromForm(form);
                        otr.Lines.SetCurrentLine(selectedRow - 1);
                        if (!string.IsNullOrEmpty(otr.Lines.U_RscCode))
                            return true;
                        return false;
                    }
                    return false;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// Depends only on the header's U_Closed being "Y", whatever the form mode.
        /// </summary>
        private bool IsTargetDocumentMenuItemEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var isClosed = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("U_Closed", 0).Trim() == "Y";
            if (isClosed) return true;
            return false;
        }

        /// <summary>
        /// The form-type check limits all menu work to the operation time recording form, even if
        /// other forms raise this event.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_OperTimeRec")
            {
                var form = eventInfo.CurrentForm;
                // Runs first, so the manager sees the click before any matrix row items are added
                // through its CreationManager.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);

                if (form.Mode == BoFormMode.fm_ADD_MODE)
                {

                    if (eventInfo.ItemUID == "lines")
                    {
                        // The static matrix collection is set up lazily on the first add-mode
                        // click on the lines matrix and then reused.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        // Matrix row menu items are created through this manager's
                        // CreationManager, so they become part of the same menu before it is
                        // finalized.
                        MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                }

                // Runs on every right click on this form, whatever the mode or clicked item, and
                // must come after all items have been added.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_OperTimeRec")
            {
                var form = eventInfo.CurrentForm;
                // Passes the form back to the same manager after the menu event, matching the
                // before call made for this form type.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
