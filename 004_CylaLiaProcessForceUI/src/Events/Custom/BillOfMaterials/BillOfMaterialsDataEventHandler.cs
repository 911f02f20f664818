/*
 * Handles the add, update, delete and load data events of the bill-of-materials form whose type is
 * "DORBEFEN_OBOMCode". Each before-add, before-update and before-delete handler builds a new
 * document into the bomUDO field, fills it from the form and validates it. On failure it cancels
 * the event with a message. The matching after-handler then calls the after-step on that same
 * bomUDO, so it depends on its before-handler having run first. On load, the bin column of each
 * item row is made editable or read-only by issue type. Formula errors move focus to the offending
 * matrix cell, switching tabs through MtxInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.Utils;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    internal partial class BillOfMaterialsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Maps each matrix UID to its tab button and pane level, which HandleEdoFormulaException
        /// uses to reach the right tab; for example "Scraps" maps to tab_6 and pane 7, the same
        /// pane SwitchPanel sets for tab_6.
        /// </summary>
        public BillOfMaterialsDataEventHandler()
        {
            MtxInfo = new MatrixAdditionalInformation();
            MtxInfo.AddInformation("Items", "tab_3", 4);
            MtxInfo.AddInformation("CoProducts", "tab_1", 2);
            MtxInfo.AddInformation("Scraps", "tab_6", 7);
            MtxInfo.AddInformation("Phantoms", "tab_2", 3);
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document replaces any earlier bomUDO, and OnFormDataAddAfter later calls
            // AfterAdd on this instance.
            bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while it is read and written; the finally block unfreezes it
                // even when validation throws.
                frm.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(frm, true);
                // A false result cancels the add and shows the document's ErrorDescription.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(frm))
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
            }
            catch (API.Documents.BillOfMaterials.ItemCodeAlreadyUsedInParentBillOfMaterialsExcpetion itemCodeException)
            {
                // The specific exceptions are caught before the general one, so each keeps its own
                // handling.
                SetBubbleEvent(false, itemCodeException.Message);
            }
            catch (API.Core.UDOFormulaException formulaException)
            {
                // For formula errors the message is returned after focus has been moved to the
                // failing formula cell, where possible.
                SetBubbleEvent(false, HandleEdoFormulaException(formulaException, businessObjectInfo.CurrentForm));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs whether or not the add succeeded; AfterAdd receives ActionSuccess, and its errors
        /// are registered and displayed rather than rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            (bomUDO as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            try
            {
                // The empty catch lets forms without an "ItemNameDs" data source continue.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ItemNameDs").ValueEx = string.Empty;
            }
            catch { }
            var frm = businessObjectInfo.CurrentForm;
            // Empties the rows of every data table on the form after the add.
            for (var i = 0; i < frm.DataSources.DataTables.Count; i++)
                frm.DataSources.DataTables.Item(i).Rows.Clear();
            try
            {
                // Clears combo box "13"; any failure is ignored.
                UITools.ClearComboBox(frm.Items.Item("13").Specific as ComboBox);
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(frm, true);

                // Scrap lines are checked before the update is written back to the form, so a
                // rejected change never reaches LoadToFormBeforeUpdate.
                var itemNumber = CheckIfInvalidIssueTypeAndReturnItemCode(bomUDO);
                if (!string.IsNullOrEmpty(itemNumber))
                {
                    SetBubbleEvent(false, $"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_INVALID_ISSUE_TYPE_CHANGE")} [Item Number:{itemNumber}]");
                    // The finally block also unfreezes, so returning here still leaves the form
                    // unfrozen.
                    frm.Freeze(false);
                    return;
                }

                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(frm))
                {
                    var error = bomUDO.ErrorDescription;
                    SetBubbleEvent(false, error);
                    // Unlike the add path, a failed update is also registered as an error, in
                    // addition to being shown.
                    Core.Exceptions.ExceptionHandler.RegisterError(error, true);
                }
            }
            catch (API.Documents.BillOfMaterials.ItemCodeAlreadyUsedInParentBillOfMaterialsExcpetion itemCodeAlreadyEx)
            {
                SetBubbleEvent(false, itemCodeAlreadyEx.Message);
            }
            catch (API.Core.UDOFormulaException formulaException)
            {
                SetBubbleEvent(false, HandleEdoFormulaException(formulaException, businessObjectInfo.CurrentForm));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Returns the item code of the first scrap line whose issue type is "B" or "F" when that
        /// item's manage type is "B" or "S". Otherwise it returns an empty string. Only that first
        /// matching line is examined: if its item has another manage type, later lines are not
        /// checked.
        /// </summary>
        private string CheckIfInvalidIssueTypeAndReturnItemCode(IBillOfMaterial udo)
        {
            var scraps = udo.Scraps;

            for (int i = 0; i < scraps.Count; i++)
            {
                // SetCurrentLine positions the collection so the U_IssueType and U_ItemCode reads
                // below refer to line i.
                scraps.SetCurrentLine(i);
                var issueType = udo.Scraps.U_IssueType;
                if (issueType == "B" || issueType == "F")
                {
                    var itemNumber = udo.Scraps.U_ItemCode;
                    var manageType = CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, itemNumber);
                    if (!((manageType == "B") || (manageType == "S")))
                        return string.Empty;
                    return itemNumber;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// AfterUpdate runs first with ActionSuccess. Only after a successful update is the
        /// document reloaded into the form and the form set to OK mode.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            var frm = businessObjectInfo.CurrentForm;
            frm.Freeze(true);
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(frm);
                    frm.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // If the "Load" data source does not exist, Item throws, and the catch
                        // creates it as a short number before setting the same value.
                        frm.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                    catch
                    {
                        frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        frm.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Loads the document from the form and cancels the delete when CanDelete reports that the
        /// document may not be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            // Stores the new document in bomUDO so OnFormDataDeleteAfter can call AfterDelete on
            // it.
            bomUDO = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials);
            try
            {
                frm.Freeze(true);
                ((UIUDOBean)(bomUDO as IUIBillOfMaterial)).LoadFromForm(frm);
                if (!(bomUDO as IBillOfMaterial).CanDelete())
                {
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
                    return;
                }
                else
                {
                    try
                    {
                        // The item name is cleared only when deletion is allowed; a missing data
                        // source is ignored.
                        frm.DataSources.UserDataSources.Item("ItemNameDs").ValueEx = string.Empty;
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to AfterDelete on the document prepared in OnFormDataDeleteBefore;
        /// errors are displayed, not rethrown.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (bomUDO as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Works on a local document rather than bomUDO, so loading does not disturb a pending add,
        /// update or delete.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;

            var frm = businessObjectInfo.CurrentForm;
            var frmItems = frm.Items;
            var mItems = frmItems.Item("Items");
            var mtx = mItems.Specific as Matrix;
            var mtxColumns = mtx.Columns;
            try
            {
                frm.Freeze(true);
                (bom as UIUDOBean).LoadFromForm(frm);

                // Sequence numbers are stored under the form's UniqueID, so each open form keeps
                // its own set.
                BillOfMaterialsSequenceManager.StoreSequenceNumbers(frm.UniqueID, bom);

                // colBinId stays 0 when no "col_bin" column exists; because of the check below, a
                // column found at index 0 is also skipped.
                int colBinId = 0;
                for (int i = 0; i < mtxColumns.Count; i++)
                {
                    if (mtxColumns.Item(i).UniqueID == "col_bin")
                    {
                        colBinId = i;
                        break;
                    }
                }
                if (colBinId > 0)
                {
                    Dictionary<int, Dictionary<int, List<Tuple<string, object>>>> dataRows =
                        new Dictionary<int, Dictionary<int, List<Tuple<string, object>>>>();

                    // Matrix rows are numbered from 1, so the counter starts at 1 and follows the
                    // order of bom.Items. For example, items with issue types "M" then "B" make
                    // row 1's bin cell read-only and row 2's editable.
                    int rowCounterDataSrc = 1;
                    foreach (var billItem in bom.Items)
                    {
                        // The issue type "M" is matched without regard to case.
                        if (billItem.U_IssueType.Equals("M", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var tpl = new Dictionary<int, List<Tuple<string, object>>> { };
                            tpl.Add(colBinId, new List<Tuple<string, object>> { new Tuple<string, object>("editable", false) });
                            dataRows.Add(rowCounterDataSrc, tpl);
                        }
                        else
                        {
                            var tpl = new Dictionary<int, List<Tuple<string, object>>> { };
                            tpl.Add(colBinId, new List<Tuple<string, object>> { new Tuple<string, object>("editable", true) });
                            dataRows.Add(rowCounterDataSrc, tpl);
                        }
                        rowCounterDataSrc++;
                    }
                    CylaLia.Core.UI.Tools.FormTools.SetPropertiesForMatrixCells(mtx, dataRows);
                }

                (bom as UIUDOBean).LoadToFormAfterLoad(frm);
            }
            catch
            {
                // Rethrowing keeps the original exception, and the finally block still unfreezes
                // the form and releases its COM objects.
                throw;
            }
            finally
            {
                // Loading data can leave the form in update mode; it is reset to OK mode so the
                // freshly loaded record does not appear modified.
                if (frm.Mode == BoFormMode.fm_UPDATE_MODE)
                    frm.Mode = BoFormMode.fm_OK_MODE;
                frm.Freeze(false);
                
                // Releases the COM wrappers taken at the start of the method.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { mtxColumns, mtx, mItems, frmItems });
            }
        }

        /// <summary>
        /// The handler responds only to forms of type "DORBEFEN_OBOMCode".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OBOMCode");
        }

        /// <summary>
        /// Always returns the exception message. When FieldName is set, it is used as the UID of a
        /// matrix item, and focus moves to that matrix's "formula" column, or column 0 if none is
        /// found.
        /// </summary>
        private string HandleEdoFormulaException(API.Core.UDOFormulaException ex, SAPbouiCOM.Form frm)
        {
            if (string.IsNullOrEmpty(ex.FieldName))
                return ex.Message;
            Matrix mtx = frm.Items.Item(ex.FieldName).Specific as Matrix;
            int formulaIndex = 0;
            for (int i = 0; i < mtx.Columns.Count; i++)
            {
                if (mtx.Columns.Item(i).UniqueID == "formula")
                {
                    formulaIndex = i;
                    break;
                }
            }
            MatrixAdditionalInformation.MatrixInfo mtxInfo = MtxInfo.GetInformations(ex.FieldName);
            // When the matrix has no entry in MtxInfo, no tab is switched and no cell is focused.
            if (mtxInfo != null)
            {
                // If the matrix sits on another pane, its tab is clicked and the pane switched
                // before focusing. In both branches, ex.Row plus one is the matrix row: Row 0
                // focuses row 1.
                if (frm.PaneLevel != mtxInfo.PaneLevel)
                {
                    frm.Items.Item(mtxInfo.ButtonUID).Click();
                    SwitchPanel(mtxInfo.ButtonUID);
                    mtx.SetCellFocus(ex.Row + 1, formulaIndex);
                }
                else
                {
                    mtx.SetCellFocus(ex.Row + 1, formulaIndex);
                }
            }
            return ex.Message;
        }

        /// <summary>
        /// Acts on the application's active form, not on a form passed in. For tab_0 to tab_6 it
        /// sets the pane level, points form settings at that tab's matrix and shows the remarks
        /// label and box. Any other UID changes nothing, and errors go to the status bar.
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
                    // tab_8 changes only the pane level, leaving form settings and the remarks
                    // controls as they were.
                    frm.Freeze(true);
                    frm.PaneLevel = 8;
                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Adds one valid value per tuple whose Item1 equals ItemCode, using Item5 as the value and
        /// Item6 as its description; with no matching tuples the combo box is left unchanged.
        /// </summary>
        protected void GetRevisions(string ItemCode, ComboBox comboBox, List<Tuple<string, string, string, string, string, string>> data)
        {
            foreach (var phaseData in data.Where(p => p.Item1 == ItemCode).Select(p => new { Code = p.Item5, Name = p.Item6 }))
            {
                comboBox.ValidValues.Add(phaseData.Code, phaseData.Name);
            }
        }
    }
}
