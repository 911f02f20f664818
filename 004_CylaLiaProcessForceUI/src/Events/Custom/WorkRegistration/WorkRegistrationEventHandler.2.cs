/*
 * Handles SAP Business One item events for forms whose TypeEx is "DORBEFEN_WorkReg": tab presses,
 * link clicks in the manufacturing-order and employee matrices, validations, choose-from-list
 * picks, data-selector results and resizing. Most handlers build an empty work registration
 * document through the UDO factory, copy the form into it with LoadFromForm, move a child
 * collection's current line to the clicked row, change fields and write everything back with
 * LoadToForm. A manufacturing-order pick opens a data selector and stores the row in
 * WorkRegistrationForm.MorRowNo, which OnDataSelectionAfter later reads and resets to -1. Resizing
 * depends on OnFormLoadAfter creating rectangleResizer first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    using System;
    using System.Collections.Generic;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.WorkRegistration;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
    using CylaLia.ProcessForce.UI.Forms.Custom.WorkRegistration;
    using SAPbouiCOM;

    /// <summary>
    /// Item event handler for the work registration form; HandleEvent limits it to forms of that
    /// type.
    /// </summary>
    [EnableEvent("DORBEFEN_WorkReg")]
    internal class WorkRegistrationEventHandler : ApplicationItemEvent
    {
        public WorkRegistrationEventHandler() : base()
        {
            // Starting with the flag set makes OnFormResizeAfter skip the first resize event it
            // receives.
            this.isFormResizedForInitialization = true;

            // Items whose changed value triggers a full form refresh in OnValidateAfter.
            this.validatingControls = new List<string>();
            this.validatingControls.Add("wgrRNoTbx");
            this.validatingControls.Add("wrgMOrMtx");
            this.validatingControls.Add("wrgEmpMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    // The "Load" user data source is a countdown of matrix loads to cancel. For
                    // example, "2" cancels the next two loads and leaves "0", after which loads
                    // proceed. A missing data source or non-numeric value lands in the empty
                    // catch, and the load goes ahead.
                    int remainingLoads = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (remainingLoads > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (remainingLoads - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }

            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the two tab items change anything; other pressed items pass through
                // SwitchFolder with no effect.
                this.SwitchFolder(itemEvent);
            }

            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "wrgMOrMtx")
                {
                    try
                    {
                        // Link presses on columns outside this list keep SAP's default behaviour.
                        if (!this.GetManufacturingOrderLinkButtonColumns().Contains(itemEvent.ColUID))
                        {
                            return;
                        }

                        Form form = itemEvent.CurrentForm;
                        IWorkRegistration document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WorkRegistration) as IWorkRegistration;
                        (document as UIUDOBean).LoadFromForm(form);

                        document.ManufacturingOrders.SetCurrentLine(itemEvent.Row - 1);

                        switch (itemEvent.ColUID)
                        {
                            case "morADECol":
                            case "morDcECol":
                                // The manufacturing order form opens only for a positive DocEntry.
                                // Cancelling the bubble stops SAP from also running its own link
                                // action.
                                if (document.ManufacturingOrders.U_DocEntry > 0 & !string.IsNullOrEmpty(document.ManufacturingOrders.U_DocEntry.ToString()))
                                {
                                    API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", document.ManufacturingOrders.U_DocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
                                    base.SetBubbleEvent(false);
                                }

                                break;
                            case "morRCdCol":
                                // An empty routing code yields an empty result, so no form opens
                                // and the default link behaviour stays.
                                string rtgCode = this.GetRoutingCode(document.ManufacturingOrders.U_RtgCode);
                                if (!string.IsNullOrEmpty(rtgCode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_13", rtgCode, true);
                                    base.SetBubbleEvent(false);
                                }

                                break;
                            case "morOCdCol":
                            case "morONmCol":
                                // The code and name columns both open the operation master data
                                // form, keyed by DS_OprCode.
                                string oprCode = this.GetOperationCode(document.ManufacturingOrders.DS_OprCode);
                                if (!string.IsNullOrEmpty(oprCode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", oprCode, true);
                                    base.SetBubbleEvent(false);
                                }

                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_LinkButtonError", ex.Message);
                    }
                }

                if (itemEvent.ItemUID == "wrgEmpMtx")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IWorkRegistration document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WorkRegistration) as IWorkRegistration;
                        (document as UIUDOBean).LoadFromForm(form);

                        // The employees line of the clicked row is positioned here; only a cell
                        // click on the same row follows.
                        document.Employees.SetCurrentLine(itemEvent.Row - 1);

                        switch (itemEvent.ColUID)
                        {
                            case "empFNmCol":
                            case "empSNmCol":
                            case "empLNmCol":
                                ((form.Items.Item("wrgEmpMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row) as Cell).Click(BoCellClickType.ct_Linked);
                                base.SetBubbleEvent(false);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_LinkButtonError", ex.Message);
                    }
                }
            }

            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Runs only when the value really changed and the item is one of the three listed
                // in the constructor.
                if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    IWorkRegistration document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WorkRegistration) as IWorkRegistration;

                    try
                    {
                        // Freezing stops repainting while the form is read into the document and
                        // written straight back. The finally block unfreezes it even when that
                        // round trip throws.
                        form.Freeze(true);

                        (document as UIUDOBean).LoadFromForm(form);
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }

            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Default height and width are read from the form XML under the current
                    // directory, using the given prefix.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "/UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", "DORBEFEN_WorkReg_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "/UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", "DORBEFEN_WorkReg_");

                    // A zero in either dimension, or any read error below, falls back to a height
                    // of 500 and a width of 700.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(500, 700);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(500, 700);
                }

                // Makes the next resize event, raised by the form load itself, skip rectangle
                // resizing.
                isFormResizedForInitialization = true;
            }

            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes the two rectangles only after the action and only when this is not the
                // initialization resize.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "wrgMOrRct", "wrgEmpRct" });
                }

                // The flag is cleared on every call, so at most one resize after each load is
                // skipped.
                isFormResizedForInitialization = false;
            }

            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // A null SelectedObjects table means nothing was chosen, and the handler then
                    // does nothing.
                    ChooseFromListEvent choose = itemEvent as ChooseFromListEvent;
                    DataTable table = choose.SelectedObjects;

                    if (table != null && this.GetChooseFromListUniqueIds().Contains(choose.ChooseFromListUID))
                    {
                        Form form = itemEvent.CurrentForm;
                        IWorkRegistration document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WorkRegistration) as IWorkRegistration;
                        (document as UIUDOBean).LoadFromForm(form);

                        switch (choose.ChooseFromListUID)
                        {
                            case "CFL_MorDocEntry":
                                // Only the first selected row (index 0) is used, even if several
                                // were selected.
                                int documentEntry = table.GetValue("DocEntry", 0);
                                string rtgCode = table.GetValue("U_RtgCode", 0);

                                document.ManufacturingOrders.SetCurrentLine(itemEvent.Row - 1);

                                document.ManufacturingOrders.DS_MorDocEntry = documentEntry.ToString();
                                document.ManufacturingOrders.U_RtgCode = rtgCode;

                                // The data selector answers later through OnDataSelectionAfter,
                                // which needs this row to know which manufacturing order line to
                                // update.
                                WorkRegistrationForm.MorRowNo = itemEvent.Row;

                                DataSelectorForm.FormUid = FormUID;
                                DataSelectorForm.InfoMessage = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_DataSelectorInfo");
                                DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_DataSelectorTitle");
                                // Lists the operations of the chosen order's routing, with
                                // bracketed names for MSSQL and quoted names otherwise. For
                                // example, DocEntry 15 and routing "R1" give WHERE MorOpr.DocEntry
                                // = 15 AND MorOpr.U_RtgCode = N'R1'.
                                DataSelectorForm.DataTable = string.Format(CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL
                                    ? "SELECT MorOpr.U_RtgOprCode, Opr.U_OprCode, Opr.U_OprName FROM [@DORBEFEN_MOR12] MorOpr INNER JOIN [@DORBEFEN_OOPR] Opr ON MorOpr.U_OprCode = Opr.U_OprCode WHERE MorOpr.DocEntry = {0} AND MorOpr.U_RtgCode = N'{1}'"
                                    : "SELECT MorOpr.\"U_RtgOprCode\", Opr.\"U_OprCode\", Opr.\"U_OprName\" FROM \"@DORBEFEN_MOR12\" MorOpr INNER JOIN \"@DORBEFEN_OOPR\" Opr ON MorOpr.\"U_OprCode\" = Opr.\"U_OprCode\" WHERE MorOpr.\"DocEntry\" = {0} AND MorOpr.\"U_RtgCode\" = n'{1}'",
                                    documentEntry, rtgCode);
                                // Captions follow the three selected columns in order: routing
                                // operation code, operation code, operation name.
                                DataSelectorForm.GridCaptions = new string[]
                                {
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_RtgOprCodeColumnTitle"),
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"),
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprNameColumnTitle")

                                };
                                // Widths pair with the three captions above.
                                DataSelectorForm.GridWidths = new int[] { 100, 100, 150 };

                                // The selector's result comes back through OnDataSelectionAfter
                                // rather than through this method.
                                FormDispatcher.Dispatch("DataSelector").LoadForm();

                                break;
                            case "CFL_EmployeeId":
                                document.Employees.SetCurrentLine(itemEvent.Row - 1);
                                // The employee ID is taken from the first selected row and stored
                                // as text.
                                document.Employees.DS_EmployeeId = (table.GetValue("empID", 0).ToString());

                                break;
                        }

                        (document as UIUDOBean).LoadToForm(form);

                        // Update mode marks an existing record as changed so it can be saved; a
                        // form in add mode keeps its mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_CflError", ex.Message);
                }
            }


            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Runs only while a data selector is pending and the target form is a work
                // registration form.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_WorkReg")
                {
                    try
                    {
                        // Needs at least one selected entry with values and a stored row. With a
                        // sorted list, Keys[0] is the entry with the lowest key.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0 && WorkRegistrationForm.MorRowNo != -1)
                        {
                            Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                            IWorkRegistration document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WorkRegistration) as IWorkRegistration;
                            (document as UIUDOBean).LoadFromForm(form);

                            // MorRowNo holds the 1-based matrix row saved by
                            // OnChooseFromListAfter.
                            document.ManufacturingOrders.SetCurrentLine(WorkRegistrationForm.MorRowNo - 1);

                            // The selected routing operation code is converted to an integer
                            // before it is stored on the line.
                            document.ManufacturingOrders.U_RtgOprCode = Convert.ToInt32(data[data.Keys[0]]["U_RtgOprCode"]);

                            (document as UIUDOBean).LoadToForm(form);
                        }
                    }

                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_DataSelectorError", ex);
                    }
                    finally
                    {
                        // Selector state is released and MorRowNo reset to -1 whatever happened
                        // above. A later selection therefore cannot reuse a stale row, including
                        // when the conditions above were not met.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();

                        WorkRegistrationForm.MorRowNo = -1;
                    }
                }
            }

            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The handler accepts an event only when the form type matches exactly.
                bool result = itemEvent.FormTypeEx == "DORBEFEN_WorkReg";
                return result;
            }

            catch (Exception ex)
            {
                throw;
            }
        }

        #region "Help methods"

        /// <summary>
        /// Tab wrgMOrTab shows pane 1 and points the form settings at the manufacturing-order
        /// matrix. Tab wrgEmpTab shows pane 2 with the employee matrix. Errors go to the status bar
        /// instead of being rethrown.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "wrgMOrTab")
                {
                    form.Freeze(true);

                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "wrgMOrMtx";

                    form.PaneLevel = 1;

                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "wrgEmpTab")
                {
                    form.Freeze(true);

                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "wrgEmpMtx";

                    form.PaneLevel = 2;

                    form.Freeze(false);
                }
            }

            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_SwitchFolderError", ex.Message);
            }
        }

        /// <summary>
        /// Columns of the manufacturing-order matrix that OnMatrixLinkPressedAfter handles; a new
        /// list is built on each call.
        /// </summary>
        private List<string> GetManufacturingOrderLinkButtonColumns()
        {
            return new List<string> { "morADECol", "morDcECol", "morRCdCol", "morOCdCol", "morONmCol" };
        }

        /// <summary>
        /// Returns an empty string for a null or empty code; otherwise it passes the code to the
        /// technology utility with an empty first argument.
        /// </summary>
        private string GetRoutingCode(string rtgCode)
        {
            if (string.IsNullOrEmpty(rtgCode))
            {
                return string.Empty;
            }
            else
            {
                return API.Tools.ItemUtils.Technology.GetRoutingCode(string.Empty, rtgCode);
            }
        }

        /// <summary>
        /// Same contract as GetRoutingCode, but for operation codes.
        /// </summary>
        private string GetOperationCode(string oprCode)
        {
            if (string.IsNullOrEmpty(oprCode))
            {
                return string.Empty;
            }
            else
            {
                return API.Tools.ItemUtils.Technology.GetOperationCode(string.Empty, oprCode);
            }
        }

        /// <summary>
        /// Choose-from-list IDs handled by OnChooseFromListAfter; picks from any other list are
        /// ignored.
        /// </summary>
        private List<string> GetChooseFromListUniqueIds()
        {
            return new List<string> { "CFL_MorDocEntry", "CFL_EmployeeId" };
        }
        #endregion
    }
}
