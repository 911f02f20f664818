/*
 * Connects the SAP Business One data events of the form type "DORBEFEN_OBOMCode" to a bill of
 * materials document object. Each before-event builds a fresh document through UdoFactoryClass,
 * fills it from the form, runs its checks and vetoes the action with SetBubbleEvent on failure.
 * The matching after-event then calls AfterAdd, AfterUpdate or AfterDelete on that same bomUDO
 * field, so it depends on the before-event having run first. Work is done with the form frozen,
 * and each frozen section is unfrozen in a finally block. Formula errors move focus to the failing
 * matrix cell, first opening its tab when needed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Logging;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    partial class BillOfMaterialsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Links each matrix name to the tab button that shows it and to its pane level, so
        /// HandleEdoFormulaException can bring the right tab forward for a given matrix.
        /// </summary>
        public BillOfMaterialsDataEventHandler()
        {
            MtxInfo = new Core.UI.Tools.MatrixAdditionalInformation();
            MtxInfo.AddInformation("Items", "tab_3", (int)BoomMatrixPanes.Items);
            MtxInfo.AddInformation("CoProducts", "tab_1", (int)BoomMatrixPanes.CoProducts);
            MtxInfo.AddInformation("Scraps", "tab_6", (int)BoomMatrixPanes.Scraps);
            MtxInfo.AddInformation("Phantoms", "tab_2", (int)BoomMatrixPanes.Phantoms);
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document replaces any earlier one, so OnFormDataAddAfter always works on the
            // instance filled here.
            this.bomUDO = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial);
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                this.bomUDO.LoadFromForm(form, true);
                // A false result vetoes the add and shows the document's ErrorDescription.
                if (!this.bomUDO.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, this.bomUDO.ErrorDescription);
                }
            }
            catch (CylaLia.ProcessForce.API.Documents.BillOfMaterials.ItemCodeAlreadyUsedInParentBillOfMaterialsExcpetion ex)
            {
                // Vetoes the add when the header item code already appears in a parent bill of
                // materials.
                SetBubbleEvent(false, ex.Message);
            }

            catch (UDOFormulaException ex)
            {
                // Besides returning the message, the handler moves focus to the cell holding the
                // bad formula.
                SetBubbleEvent(false, HandleEdoFormulaException(ex, businessObjectInfo.CurrentForm));
            }
            catch (Exception ex)
            {
                // Any other failure also vetoes the add, so nothing is saved after an unexpected
                // error.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs on every path, including a veto, so the form never stays frozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Runs whether or not the add succeeded; ActionSuccess tells the document which case
            // applies. An error is only shown, so the form cleanup below still runs.
            try { this.bomUDO.AfterAdd(businessObjectInfo.ActionSuccess); }
            catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }

            // The form may lack this data source; the error is ignored.
            try { businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ItemNameDs").ValueEx = string.Empty; }
            catch { }

            var frm = businessObjectInfo.CurrentForm;
            // Empties the rows of every data table on the form, leaving the tables themselves in
            // place.
            for (int i = 0; i < frm.DataSources.DataTables.Count; i++)
            {
                frm.DataSources.DataTables.Item(i).Rows.Clear();
            }
            // Combo "13" is emptied; a missing item or wrong type is ignored.
            try { UITools.ClearComboBox((ComboBox)frm.Items.Item("13").Specific); } catch (Exception) { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.bomUDO = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial);

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                this.bomUDO.LoadFromForm(form, true);
                // The scrap check runs before LoadToFormBeforeUpdate, so a bad scrap line vetoes
                // the update without calling it.
                string invalidItemCode = CheckIfInvalidIssueTypeAndReturnItemCode(bomUDO);
                if (!string.IsNullOrEmpty(invalidItemCode))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_INVALID_ISSUE_TYPE_CHANGE") + string.Format(" [Item Number:{0}]", invalidItemCode));
                    // Unfreezes and returns early; the finally block below still runs as well.
                    form.Freeze(false);
                    return;
                }
                if (!this.bomUDO.LoadToFormBeforeUpdate(form))
                {
                    string errorDescription = this.bomUDO.ErrorDescription;
                    SetBubbleEvent(false, errorDescription);
                    // Unlike the add path, the update path also logs this error through
                    // ExceptionHandler.
                    ExceptionHandler.RegisterError(errorDescription);
                }
            }
            catch (CylaLia.ProcessForce.API.Documents.BillOfMaterials.ItemCodeAlreadyUsedInParentBillOfMaterialsExcpetion ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (UDOFormulaException ex)
            {
                SetBubbleEvent(false, HandleEdoFormulaException(ex, businessObjectInfo.CurrentForm));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Walks the scrap lines in order and returns the item code of the first line whose issue
        /// type is "B" or "F" and whose ItemUtils manage type is "B" or "S". For example, a line
        /// with issue type "F" and manage type "S" returns its code, while issue type "M" is never
        /// checked. Returns an empty string when no line matches or there are no scraps.
        /// </summary>
        private string CheckIfInvalidIssueTypeAndReturnItemCode(IBillOfMaterial udo)
        {
            IBillOfMaterialScraps scraps = udo.Scraps;
            for (Int32 i = 0; i < scraps.Count; i++)
            {
                scraps.SetCurrentLine(i);

                // SetCurrentLine moves the cursor, so U_IssueType and U_ItemCode read line i.
                var issueType = udo.Scraps.U_IssueType;
                if (issueType == "B" || issueType == "F")
                {
                    var itemCode = udo.Scraps.U_ItemCode;
                    var itemType = ItemUtils.GetItemManageType(string.Empty, itemCode);
                    if (itemType == "B" || itemType == "S")
                    {
                        return itemCode;

                    }
                    continue;
                }
            }
            return string.Empty;
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses the document built in OnFormDataUpdateBefore. An error is shown but does
                // not stop the form refresh below.
                this.bomUDO.AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }

            Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                // Only a successful update reloads the form from the document and returns it to OK
                // mode.
                if (businessObjectInfo.ActionSuccess)
                {
                    this.bomUDO.LoadToForm(form);
                    form.Mode = BoFormMode.fm_OK_MODE;

                    try
                    {
                        // If the "Load" data source does not exist, reading it throws and the
                        // catch creates it as a short number before setting the same value.
                        form.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "5";
                    }

                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The factory result is kept uncast here; the next line casts it to IUIBillOfMaterial
            // to use that interface's one-argument LoadFromForm.
            this.bomUDO = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial));
            try
            {
                form.Freeze(true);
                (this.bomUDO as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IUIBillOfMaterial).LoadFromForm(form);
                // When CanDelete fails, the delete is vetoed with the document's ErrorDescription.
                if (!this.bomUDO.CanDelete())
                {
                    SetBubbleEvent(false, this.bomUDO.ErrorDescription);
                }

                else
                {
                    // ItemNameDs is cleared only when the delete is allowed to go ahead.
                    try { businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ItemNameDs").ValueEx = string.Empty; }
                    catch { }
                }
            }

            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Relies on the document that OnFormDataDeleteBefore stored in bomUDO.
            try { this.bomUDO.AfterDelete(businessObjectInfo.ActionSuccess); }
            catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses a local document, not bomUDO, so a load does not affect the object used by
            // later add, update or delete after-events.
            var objectDocument = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial);
            var form = businessObjectInfo.CurrentForm;
            var items = form.Items;
            var item = items.Item("Items");
            var matrix = item.Specific as Matrix;
            var columns = matrix.Columns;
            try
            {
                form.Freeze(true);
                objectDocument.LoadFromForm(form);

                // Sequence numbers are stored under the form's UniqueID, so each open form keeps
                // its own set.
                BillOfMaterialsSequenceManager.StoreSequenceNumbers(form.UniqueID, objectDocument);

                // colIndex stays 0 when no col_bin column is found, and the check below skips the
                // cell settings for 0.
                int colIndex = 0;
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns.Item(i).UniqueID== "col_bin")
                    {
                        colIndex = i;
                        break;
                    }
                }
                if (colIndex > 0)
                {
                    Dictionary<int, Dictionary<int, List<Tuple<string, object>>>> properties = new Dictionary<int, Dictionary<int, List<Tuple<string, object>>>>();

                    // Starts at 1 because SAPbouiCOM matrix rows count from 1, and document items
                    // are assumed to map to matrix rows in order. Example: items with issue types
                    // "M" then "B" make row 1's bin cell read-only and row 2's editable.
                    int i = 1;
                    foreach (var objectItem in objectDocument.Items)
                    {
                        if (objectItem.U_IssueType.Equals("M", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Dictionary<int, List<Tuple<string, object>>> colList = new Dictionary<int, List<Tuple<string, object>>>();
                            colList.Add(colIndex, new List<Tuple<string, object>> { new Tuple<string, object>("editable", false) });
                            properties.Add(i, colList);
                        }
                        else
                        {
                            Dictionary<int, List<Tuple<string, object>>> colList = new Dictionary<int, List<Tuple<string, object>>>();
                            colList.Add(colIndex, new List<Tuple<string, object>> { new Tuple<string, object>("editable", true) });
                            properties.Add(i, colList);
                        }
                        i++;
                    }
                    // Applies the per-row, per-column property list built above to the Items
                    // matrix.
                    FormTools.SetPropertiesForMatrixCells(matrix, properties);
                }

                objectDocument.LoadToFormAfterLoad(form);
            }
            catch
            {
                // The exception is passed on unchanged; the catch only sits ahead of the finally
                // cleanup.
                throw;
            }
            finally
            {
                // Loading can leave the form in update mode, which is reset to OK mode here even
                // when the load failed.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);
                // Releases the COM wrappers taken at the top of the method, on every exit path.
                Core.DI.Tools.Memory.ReleaseComObject(columns, matrix, item, items);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose FormTypeEx is exactly "DORBEFEN_OBOMCode".
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OBOMCode");
        }

        /// <summary>
        /// Always returns the exception message. When FieldName names a matrix that MtxInfo knows,
        /// focus also moves to that matrix's "formula" column at the failing row.
        /// </summary>
        private string HandleEdoFormulaException(UDOFormulaException ex, SAPbouiCOM.Form frm)
        {
            if (String.IsNullOrEmpty(ex.FieldName))
                return ex.Message;
            // FieldName is used as the item UID of a matrix on the form.
            Matrix matrix = (frm.Items.Item(ex.FieldName).Specific as Matrix);
            int formulaColIndex = 0;
            // The formula column index stays 0 when no "formula" column exists.
            for (int i = 0; i < matrix.Columns.Count; i++)
            {
                if (matrix.Columns.Item(i).UniqueID == "formula")
                {
                    formulaColIndex = i;
                    break;
                }
            }
            Core.UI.Tools.MatrixAdditionalInformation.MatrixInfo info = MtxInfo.GetInformations(ex.FieldName);
            if (info != null)
            {

                // When the matrix sits on another pane, the tab button is clicked and the pane is
                // switched before focus is set, since the cell must be visible.
                if (frm.PaneLevel != info.PaneLevel)
                {
                    frm.Items.Item(info.ButtonUID).Click();
                    SwitchPanel(info.ButtonUID);
                    // ex.Row is taken as counting from 0 and is shifted to the matrix's 1-based
                    // rows.
                    matrix.SetCellFocus(ex.Row + 1, formulaColIndex);
                }
                else
                {
                    matrix.SetCellFocus(ex.Row + 1, formulaColIndex);

                }
            }
            return ex.Message;
        }

        /// <summary>
        /// Acts on the application's active form, not on a form passed in. Tabs tab_0, tab_1,
        /// tab_2, tab_3 and tab_6 set pane levels 1, 2, 3, 4 and 7, point the form settings at the
        /// matching matrix and show remLbl and remBox. tab_8 only sets pane 8, and any other UID
        /// does nothing.
        /// </summary>
        private void SwitchPanel(string ItemUID)
        {
            try
            {
                SAPbouiCOM.Form frm = GetApplication().Forms.ActiveForm;
                if (ItemUID == "tab_0")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 1;
                    frm.Settings.Enabled = true;
                    frm.Settings.MatrixUID = "Attachment";
                    frm.Items.Item("remLbl").Visible = true;
                    frm.Items.Item("remBox").Visible = true;
                    frm.Freeze(false);
                }
                else if (ItemUID == "tab_1")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 2;
                    frm.Settings.Enabled = true;
                    frm.Settings.MatrixUID = "CoProducts";
                    frm.Items.Item("remLbl").Visible = true;
                    frm.Items.Item("remBox").Visible = true;
                    frm.Freeze(false);
                }
                else if (ItemUID == "tab_2")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 3;
                    frm.Settings.Enabled = true;
                    frm.Settings.MatrixUID = "Phantoms";
                    frm.Items.Item("remLbl").Visible = true;
                    frm.Items.Item("remBox").Visible = true;
                    frm.Freeze(false);
                }
                else if (ItemUID == "tab_3")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 4;
                    frm.Settings.Enabled = true;
                    frm.Settings.MatrixUID = "Items";
                    frm.Items.Item("remLbl").Visible = true;
                    frm.Items.Item("remBox").Visible = true;
                    frm.Freeze(false);
                }
                else if (ItemUID == "tab_6")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 7;
                    frm.Settings.Enabled = true;
                    frm.Settings.MatrixUID = "Scraps";
                    frm.Items.Item("remLbl").Visible = true;
                    frm.Items.Item("remBox").Visible = true;
                    frm.Freeze(false);

                }
                else if (ItemUID == "tab_8")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 8;
                    frm.Freeze(false);

                }
            }
            catch (Exception ex)
            {
                // Errors go to the status bar and are not rethrown, so the caller goes on to set
                // cell focus.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        void ClearComboBox(ComboBox comboBox)
        {
            // Count is read once, and index 0 is removed that many times, because each removal
            // shifts the remaining values down by one.
            if (comboBox.ValidValues.Count > 0)
            {
                int count = comboBox.ValidValues.Count;
                for (int i = 0; i < count; i++)
                {
                    comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);

                }
            }
        }

        /// <summary>
        /// Adds a valid value for each tuple whose Item1 equals ItemCode, using Item5 as the value
        /// and Item6 as its description. Existing values are kept, so callers clear the combo first
        /// if needed.
        /// </summary>
        protected void GetRevisions(string ItemCode, ComboBox comboBox, List<Tuple<string, string, string, string, string, string>> data)
        {
            foreach (var item in data.Where(p => p.Item1 == ItemCode).Select(p => new { Code = p.Item5, Name = p.Item6 }))
            {
                comboBox.ValidValues.Add(item.Code, item.Name);
            }
        }
    }
}
