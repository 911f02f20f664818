/*
 * Builds the right-click menu of the "DORBEFEN_OperTRecAdj" form. The constructor registers five
 * static string items with one ContextMenuManager, each paired with a predicate that takes the
 * form, the UDO and the right-click info and returns whether that item applies. Before a right
 * click on that form type the form and event info go to the manager's BeforeRightClickEx and then
 * FinalInitializeMenu; after the click the form goes to AfterRightClickEx. The row-based
 * predicates rebuild the document from the form through the UDO factory and inspect the selected
 * line, while the others read only the form mode and the "U_Closed" header value of
 * "@DORBEFEN_OATR".
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    internal class OperationTimeRecordingAdjustmentContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Built once in the constructor and shared by the before and after handlers, so both see
        /// the same registered items.
        /// </summary>
        private ContextMenuManager _contextMenuManager;

        #region Constructors

        public OperationTimeRecordingAdjustmentContextMenuInitializer() : base()
        {
            _contextMenuManager = new ContextMenuManager();

            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_BaseDoc", "DORBEFEN_OperTRecAdj_Base_Document_Menu_Item", ContextMenuType.String,
                ContextMenuItemType.Static, IsBaseDocumentMenuItemEnable), 1);


            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_TargDocA", "DORBEFEN_OperTRecAdj_Target_Document_Menu_Item", ContextMenuType.String,
                ContextMenuItemType.Static, IsTargetDocumentMenuItemEnable), 2);

            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_EmplTimeRecAdj", "DORBEFEN_OTR_EmplTimeRec", ContextMenuType.String,
                ContextMenuItemType.Static, IsEmployeeTimeRecordingAdjustmentMenuItemEnable), 3);

            // Uses the same caption key as the previous item but a different predicate, so the
            // add-mode and OK-mode variants can be enabled independently.
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_EmplTimeRecAdjOKMode", "DORBEFEN_OTR_EmplTimeRec", ContextMenuType.String,
                      ContextMenuItemType.Static, IsEmployeeTimeRecordingAdjustmentMenuItemEnableForClosedDocument), 4);



            // Both this and the previous registration pass 4 as the last argument.
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_ORTReasonOKMode", "DORBEFEN_ORTReasonOKMode", ContextMenuType.String,
     ContextMenuItemType.Static, CanOpenReasonForm), 4);

        }


        /// <summary>
        /// True only when the click is on the "lines" matrix, a row is selected, and that row has a
        /// non-empty U_RscCode with time type Employee or Machine; the form mode is not checked
        /// here.
        /// </summary>
        private bool CanOpenReasonForm(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {

            if (eventInfo.ItemUID == "lines")
            {
                var matrix = (Matrix)form.Items.Item(eventInfo.ItemUID).Specific;
                // A result of zero or below means no row is selected, and the predicate then
                // returns false.
                var row = matrix.GetNextSelectedRow();
                if (row > 0)
                {
                    var oORTDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.trORTDocument) as IOperationTimeRecordingAdjustment;
                    oORTDocument.LoadFromForm(form);
                    // Matrix rows are 1-based while document lines are 0-based, so a selected row
                    // 3 maps to line index 2.
                    oORTDocument.Lines.SetCurrentLine(row - 1);
                    if (!string.IsNullOrEmpty(oORTDocument.Lines.U_RscCode))
                    {
                        if (oORTDocument.Lines.U_TimeType == RecordingTimeType.Employee || oORTDocument.Lines.U_TimeType == RecordingTimeType.Machine)
                        {
                            return true;
                        }
                    }

                }
                return false;


            }
            return false;


        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Enabled in OK mode whatever item was clicked; in add or find mode it stays off.
        /// </summary>
        private bool IsBaseDocumentMenuItemEnable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                return true;
            }

            return false;
        }

        private bool IsTargetDocumentMenuItemEnable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                // Only the exact trimmed value "Y" counts as closed; an empty or any other value
                // is treated as open.
                var isClosed = form.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_Closed", 0).Trim() == "Y";

                if (isClosed)
                {
                    return true;
                }

                return false;
            }

            return false;
        }
        /// <summary>
        /// Enabled only for a new document in add mode, on the "lines" matrix, with a selected row
        /// whose U_RscCode is set.
        /// </summary>
        private bool IsEmployeeTimeRecordingAdjustmentMenuItemEnable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Read before the mode check, so the data source is accessed even when the method
            // returns false immediately.
            var isClosed = form.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_Closed", 0).Trim() == "Y";


            if (form.Mode != BoFormMode.fm_ADD_MODE)
            {
                return false;
            }


            if (!isClosed && form.Mode == BoFormMode.fm_ADD_MODE && eventInfo.ItemUID == "lines")
            {
                var matrix = (Matrix)form.Items.Item(eventInfo.ItemUID).Specific;
                var row = matrix.GetNextSelectedRow();
                if (row > 0)
                {
                    var oORTDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.trORTDocument) as IOperationTimeRecordingAdjustment;
                    oORTDocument.LoadFromForm(form);
                    oORTDocument.Lines.SetCurrentLine(row - 1);
                    if (!string.IsNullOrEmpty(oORTDocument.Lines.U_RscCode))
                    {
                        return true;
                    }
                    return false;
                }
                return false;

            }
            return false;
        }

        /// <summary>
        /// Despite computing isClosed, the result depends only on OK mode, a click on "lines" and a
        /// selected row with a resource code, so it applies to open and closed documents alike.
        /// </summary>
        private bool IsEmployeeTimeRecordingAdjustmentMenuItemEnableForClosedDocument(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var isClosed = form.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_Closed", 0).Trim() == "Y";


            if (form.Mode == BoFormMode.fm_OK_MODE && eventInfo.ItemUID == "lines")
            {
                var matrix = (Matrix)form.Items.Item(eventInfo.ItemUID).Specific;
                var row = matrix.GetNextSelectedRow();
                if (row > 0)
                {
                    var oORTDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.trORTDocument) as IOperationTimeRecordingAdjustment;
                    oORTDocument.LoadFromForm(form);
                    oORTDocument.Lines.SetCurrentLine(row - 1);
                    if (!string.IsNullOrEmpty(oORTDocument.Lines.U_RscCode))
                    {
                        return true;
                    }
                    return false;
                }
                return false;

            }
            return false;

        }
        #endregion Private Methods

        #region Public Methods
        /// <summary>
        /// The Log aspect wraps the handler with diagnostic logging.
        /// </summary>
        [Log]

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Events from other form types are ignored, since this handler receives right clicks
            // application-wide.
            if (formTypeEx == "DORBEFEN_OperTRecAdj")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                // Finalizing comes after BeforeRightClickEx so the menu is built from the state
                // just set up for this click.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }
        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_OperTRecAdj")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
        #endregion Public Methods








    }
}
