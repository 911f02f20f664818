/*
 * Handles item events on the work registration form. It switches tabs between the
 * manufacturing-order and employee matrices, follows link buttons to related documents, refreshes
 * the form after edits, resizes two rectangles, and fills rows from choose-from-list picks. Every
 * edit follows one round trip: create a fresh IWorkRegistration, load it from the form, change one
 * line, then load it back to the form. Picking a manufacturing order opens a data selector of its
 * routing operations. The row number is kept in WorkRegistrationForm.MorRowNo until
 * OnDataSelectionAfter writes the chosen operation into that row and resets it to -1.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.WorkRegistration;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    class WorkRegistrationEventHandler : ApplicationItemEvent
    {
        public WorkRegistrationEventHandler()
        {
            // Starting with the flag set means the first resize event is skipped in
            // OnFormResizeAfter.
            this.isFormResizedForInitialization = true;


            // These are the items whose changed values trigger a full document reload in
            // OnValidateAfter.
            this.validatingControls = new List<string>()
            { "wgrRNoTbx", "wrgMOrMtx", "wrgEmpMtx" };

        }

        /// <summary>
        /// The "Load" user data source acts as a counter of matrix loads to suppress. For example,
        /// with Load = 2 the next two loads are cancelled while the counter drops to 1 and then 0,
        /// and the third load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // A missing data source or a non-numeric value throws here, the empty catch
                // swallows it, and the load goes ahead.
                int currentLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (currentLoad <= 0)
                    return;

                // Setting bubbling to false cancels this matrix load.
                base.SetBubbleEvent(false);
                form.DataSources.UserDataSources.Item("Load").Value = (currentLoad - 1).ToString();
            }
            catch (Exception)
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any pressed item is passed on, and SwitchFolder acts only on the two tab items.
            SwitchFolder(itemEvent);
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "wrgMOrMtx")
            {
                try
                {
                    // Columns outside the five link columns keep the default link behaviour.
                    if (!GetManufacturingOrderLinkButtonColumns().Contains(itemEvent.ColUID))
                        return;

                    Form form = itemEvent.CurrentForm;
                    IWorkRegistration document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;

                    ((UIUDOBean)document).LoadFromForm(form);
                    document.ManufacturingOrders.SetCurrentLine(itemEvent.Row - 1);

                    switch (itemEvent.ColUID)
                    {
                        //manufacturing order document
                        case "morADECol":
                        case "morDcECol":
                            {
                                // A DocEntry of zero or less means no order is linked, so the
                                // default link action is left to run.
                                if (document.ManufacturingOrders.U_DocEntry <= 0 || string.IsNullOrEmpty(document.ManufacturingOrders.U_DocEntry.ToString()))
                                    break;

                                // Opens the manufacturing order document, then cancels the default
                                // link so it does not also fire.
                                API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", document.ManufacturingOrders.U_DocEntry.ToString(), ObjectTypes.ManufacturingOrder);
                                base.SetBubbleEvent(false);
                                break;
                            }
                        //routing code
                        case "morRCdCol":
                            {
                                // The routing code is resolved through the Technology helper. An
                                // empty code skips the lookup and falls through to the default
                                // behaviour.
                                string routingCode = GetRoutingCode(document.ManufacturingOrders.U_RtgCode);

                                if (string.IsNullOrEmpty(routingCode))
                                    break;

                                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_13", routingCode, true);
                                base.SetBubbleEvent(false);
                                break;
                            }
                        //operation code & name
                        case "morOCdCol":
                        case "morONmCol":
                            {
                                // The operation code is resolved from DS_OprCode, with the same
                                // empty-value short-circuit as the routing code.
                                string operationCode = GetOperationCode(document.ManufacturingOrders.DS_OprCode);

                                if (string.IsNullOrEmpty(operationCode))
                                    break;

                                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", operationCode, true);
                                base.SetBubbleEvent(false);
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_LinkButtonError", ex.Message);
                }
            }
            else if (itemEvent.ItemUID == "wrgEmpMtx")
            {
                try
                {
                    Form form = itemEvent.CurrentForm;
                    IWorkRegistration document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;

                    ((UIUDOBean)document).LoadFromForm(form);
                    document.Employees.SetCurrentLine(itemEvent.Row - 1);

                    switch (itemEvent.ColUID)
                    {
                        case "empFNmCol":
                        case "empSNmCol":
                        case "empLNmCol":
                            {
                                Matrix wrgEmpMtx = form.Items.Item("wrgEmpMtx").Specific as Matrix;
                                (wrgEmpMtx.Columns.Item("empIdCol").Cells.Item(itemEvent.Row) as Cell).Click(BoCellClickType.ct_Linked, 0);
                                base.SetBubbleEvent(false);
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_LinkButtonError", ex.Message);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A reload runs only when the value really changed and the item is one of the
            // validating controls, so each unchanged validation costs nothing.
            if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                IWorkRegistration document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;

                try
                {
                    // The form is frozen while it is read and rewritten. The finally block
                    // unfreezes it even if either load throws.
                    form.Freeze(true);
                    ((UIUDOBean)document).LoadFromForm(form);
                    ((UIUDOBean)document).LoadToForm(form);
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

        /// <summary>
        /// Reads the default size from the form's XML file under the current directory, using the
        /// given prefix. If either value is 0 or reading throws, the fallback is a height of 500
        /// and a width of 700.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "/UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", "DORBEFEN_WorkReg_");
                int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "/UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", "DORBEFEN_WorkReg_");

                if (height == 0 || width == 0)
                    this.rectangleResizer = new RectangleResizer(500, 700);
                else
                    this.rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(500, 700);
            }

            // Setting the flag makes the resize raised by loading the form not rearrange the
            // rectangles.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizing happens only after the action and only when the flag is clear. The flag is
            // cleared on every call: after a load the first resize is skipped, and a later user
            // resize then calls Resize.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, "wrgMOrRct", "wrgEmpRct");
            }
            this.isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // If the event is not a ChooseFromListEvent, the cast yields null. The next line
                // then throws into the catch, which shows the CFL error.
                ChooseFromListEvent cflEvent = itemEvent as ChooseFromListEvent;
                DataTable selectedObjects = cflEvent.SelectedObjects;

                // Without selected objects, or for a list other than the two known ones, the form
                // is left untouched.
                if (selectedObjects != null && this.GetChooseFromListUniqueIds().Contains(cflEvent.ChooseFromListUID))
                {
                    Form form = itemEvent.CurrentForm;
                    IWorkRegistration document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;

                    ((UIUDOBean)document).LoadFromForm(form);

                    switch (cflEvent.ChooseFromListUID)
                    {
                        case "CFL_MorDocEntry":
                            {
                                // Only the first selected row supplies the order entry and its
                                // routing code.
                                int mfcId = selectedObjects.GetValue("DocEntry", 0);
                                string routingCode = selectedObjects.GetValue("U_RtgCode", 0);

                                document.ManufacturingOrders.SetCurrentLine(itemEvent.Row - 1);
                                document.ManufacturingOrders.DS_MorDocEntry = mfcId.ToString();
                                document.ManufacturingOrders.U_RtgCode = routingCode;

                                // The row is remembered so that OnDataSelectionAfter, which runs
                                // after the selector closes, knows which line to fill.
                                WorkRegistrationForm.MorRowNo = itemEvent.Row;

                                DataSelectorForm.FormUid = FormUID;
                                DataSelectorForm.InfoMessage = Translation.GetTranslatedMessage("DORBEFEN_WorkReg_DataSelectorInfo");
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_WorkReg_DataSelectorTitle");
                                // The query lists routing operations (routing operation code,
                                // operation code and name) for the chosen order and routing. There
                                // is one quoting style for MSSQL and another for any other
                                // database type. The order entry is an integer inserted as-is, and
                                // apostrophes in the routing code are doubled, so O'K becomes O''K
                                // inside the literal.
                                DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == Core.Connection.DatabaseType.MSSQL
                                    ? "SELECT MorOpr.U_RtgOprCode, Opr.U_OprCode, Opr.U_OprName FROM [@DORBEFEN_MOR12] MorOpr INNER JOIN [@DORBEFEN_OOPR] Opr ON MorOpr.U_OprCode = Opr.U_OprCode WHERE MorOpr.DocEntry = {0} AND MorOpr.U_RtgCode = N'{1}'"
                                    : "SELECT MorOpr.\"U_RtgOprCode\", Opr.\"U_OprCode\", Opr.\"U_OprName\" FROM \"@DORBEFEN_MOR12\" MorOpr INNER JOIN \"@DORBEFEN_OOPR\" Opr ON MorOpr.\"U_OprCode\" = Opr.\"U_OprCode\" WHERE MorOpr.\"DocEntry\" = {0} AND MorOpr.\"U_RtgCode\" = n'{1}'",
                                    mfcId, (routingCode ?? string.Empty).Replace("'", "''"));
                                // The three captions and three widths line up with the three
                                // columns selected by the query.
                                DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_WorkReg_RtgOprCodeColumnTitle"), Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"), Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprNameColumnTitle") };
                                DataSelectorForm.GridWidths = new int[] { 100, 100, 150 };
                                // The selector opens before the updated document is written back
                                // to the form below.
                                FormDispatcher.Dispatch("DataSelector").LoadForm();

                                break;
                            }

                        case "CFL_EmployeeId":
                            {
                                document.Employees.SetCurrentLine(itemEvent.Row - 1);
                                // The empID value is stored as a string in the employee line.
                                document.Employees.DS_EmployeeId = selectedObjects.GetValue("empID", 0).ToString();

                                break;
                            }
                    }

                    ((UIUDOBean)document).LoadToForm(form);

                    // Every mode except add becomes update mode, so the edit can be saved, while a
                    // new record stays in add mode.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_CflError", ex.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Nothing happens unless a selector is registered in DataSelectorHolder and the target
            // form is a work registration form.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                if (form.TypeEx == "DORBEFEN_WorkReg")
                {
                    try
                    {
                        // The data is a SortedList, so the first key is the lowest. Writing also
                        // requires a remembered row; -1 means no pick is pending.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0 && WorkRegistrationForm.MorRowNo != -1)
                        {
                            IWorkRegistration document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                            ((UIUDOBean)document).LoadFromForm(form);
                            document.ManufacturingOrders.SetCurrentLine(WorkRegistrationForm.MorRowNo - 1);
                            // The routing operation code is converted to an integer before it is
                            // stored on the remembered line.
                            document.ManufacturingOrders.U_RtgOprCode = Convert.ToInt32(data[data.Keys[0]]["U_RtgOprCode"]);
                            ((UIUDOBean)document).LoadToForm(form);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception object itself is passed here, rather than its message as
                        // elsewhere.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_DataSelectorError", ex);
                    }
                    finally
                    {
                        // The selector state is cleared and the row reset even after an error, so
                        // a later selection cannot write into a stale row.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                        WorkRegistrationForm.MorRowNo = -1;
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_WorkReg";
        }

        /// <summary>
        /// Each tab sets the pane level (1 for orders, 2 for employees) and points the form
        /// settings at the matching matrix. Other items are ignored.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_SwitchFolderError", ex.Message);
            }
        }

        /// <summary>
        /// A new list is built on every call, and the five names match the link cases handled in
        /// OnMatrixLinkPressedAfter.
        /// </summary>
        private List<string> GetManufacturingOrderLinkButtonColumns()
        {
            List<string> manufacturingOrderLinkButtonColumns = new List<string>()
            {
               "morADECol", "morDcECol", "morRCdCol", "morOCdCol", "morONmCol"
            };
            return manufacturingOrderLinkButtonColumns;
        }

        /// <summary>
        /// An empty code returns an empty string without calling the helper, which the caller reads
        /// as no link.
        /// </summary>
        private string GetRoutingCode(string rtgCode)
        {
            if (string.IsNullOrEmpty(rtgCode))
                return string.Empty;
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetRoutingCode("" , rtgCode);
        }

        /// <summary>
        /// An empty input short-circuits to an empty string, just as in GetRoutingCode.
        /// </summary>
        private string GetOperationCode(string oprCode)
        {
            if (string.IsNullOrEmpty(oprCode))
                return string.Empty;
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetOperationCode("",oprCode);
        }

        /// <summary>
        /// These two IDs are the only choose-from-list sources that OnChooseFromListAfter acts on.
        /// </summary>
        private List<string> GetChooseFromListUniqueIds()
        {
            List<string> cflUniqueIds = new List<string>()
            { "CFL_MorDocEntry", "CFL_EmployeeId" };
            return cflUniqueIds;
        }
    }
}
