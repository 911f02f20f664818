/*
 * Replaces SAP's serial number selection on form type 21 with a custom serial generator for users
 * holding one of four licences. On load, the handler adds a ChildUID user data source and stores
 * the batch data from BatchGeneratorMenuEventHandler under the form's UID. Pressing item 44 or
 * choosing from combo 234000003 reads the selected matrix row and subtracts the serials already
 * entered from the document quantity. It then opens the generator form and records that form's UID
 * in ChildUID. While ChildUID holds a value, closing or activating the selector moves focus to
 * that child form. Users without one of those licences get SAP's default handling, plus a delayed
 * repositioning of the active window.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials;
using SAPbouiCOM;
using Application = SAPbouiCOM.Framework.Application;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchSelector
{
    [EnableEvent("21")]
    internal class SerialsSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// While a generator child is recorded, the close is cancelled and the child is selected
        /// instead. Select runs before SetBubbleEvent(false), so if the lookup or selection throws,
        /// the exception is swallowed and the close still goes ahead.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var childUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(childUid))
                {
                    ConnectionHolder.Application.Forms.Item(childUid).Select();
                    SetBubbleEvent(false);
                }
            }
            catch { }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var childUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(childUid))
                {
                    // Bubbling is cancelled before Select here, so it stays cancelled even if
                    // selecting the child throws.
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(childUid).Select();
                }
            }
            catch { }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The 120-character ChildUID source starts empty and is filled only by
            // OpenBatchCreator; the close and activate handlers read it and skip redirection while
            // it is empty.
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", BoDataType.dt_SHORT_TEXT, 120);
            // The batch list is keyed by this form's UID so that OpenBatchCreator can read it back
            // with GetResource later.
            FormDataHolder.SetResource(FormUID, "BatchData", BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "44")
            {
                var userLicensePermision = PermissionsManager.ReturnUserLicence();
                if (userLicensePermision != PermissionsManager.CTSLicenceHolder.None.ToString())
                {
                    // Only these four licence values open the custom generator; None and every
                    // other value fall through to the default SAP behaviour below.
                    if (userLicensePermision == PermissionsManager.CTSLicenceHolder.CT_LimitedCrm.ToString() ||
                        userLicensePermision == PermissionsManager.CTSLicenceHolder.CT_LimitedFinancial.ToString() ||
                        userLicensePermision == PermissionsManager.CTSLicenceHolder.CT_LimitedLogistics.ToString() ||
                        userLicensePermision == PermissionsManager.CTSLicenceHolder.CT_Professional.ToString())
                    {
                        OpenBatchCreator(itemEvent);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                SetBubbleEvent(true);
                // The task runs after this handler returns, so SAP's own handling goes ahead while
                // the task waits.
                new Task(MakeSapWindowVisible).Start();
            }
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "234000003")
            {
                var userLicensePermision = PermissionsManager.ReturnUserLicence();
                if (userLicensePermision != PermissionsManager.CTSLicenceHolder.None.ToString())
                {
                    if (userLicensePermision == PermissionsManager.CTSLicenceHolder.CT_LimitedCrm.ToString() ||
                        userLicensePermision == PermissionsManager.CTSLicenceHolder.CT_LimitedFinancial.ToString() ||
                        userLicensePermision == PermissionsManager.CTSLicenceHolder.CT_LimitedLogistics.ToString() ||
                        userLicensePermision == PermissionsManager.CTSLicenceHolder.CT_Professional.ToString())
                    {
                        // When PopUpIndicator is non-zero, the handler returns without opening the
                        // generator and without setting bubbling.
                        if (itemEvent.PopUpIndicator != 0)
                        {
                            return;
                        }

                        OpenBatchCreator(itemEvent);
                        SetBubbleEvent(false);
                        return;
                    }
                }

                SetBubbleEvent(true);
                new Task(MakeSapWindowVisible).Start();
            }
        }
        /// <summary>
        /// Runs on a task thread and waits 500 ms, then moves whichever form is active at that
        /// moment to left 300, top 10 and makes it visible.
        /// </summary>
        private void MakeSapWindowVisible()
        {
            Thread.Sleep(500);
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            form.Left = 300;
            form.Top = 10;
            form.VisibleEx = true;
            form.Visible = true;
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The class is enabled for form type "21", and only events from that form type are
            // handled.
            var res = (itemEvent.FormType == 21);
            return (res);
        }

        /// <summary>
        /// Opens nothing when no row is selected or no batch entry matches the row's item code and
        /// line number.
        /// </summary>
        private void OpenBatchCreator(PItemEvent itemEvent)
        {
            var doc = itemEvent.CurrentForm.DataSources.DBDataSources.Item("SBDR");
            var matrix = itemEvent.CurrentForm.Items.Item("43").Specific as Matrix;
            var selectedRow = matrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
            // GetNextSelectedRow returns a 1-based matrix row, but the data source offset is
            // 0-based, hence the minus one. With no row selected the result is -1 and nothing
            // opens.
            if (selectedRow < 1)
            {
                return;
            }
            var lineNum = Convert.ToInt32(doc.GetValue("LineNum", selectedRow - 1).Trim());
            var itemCode = doc.GetValue("ItemCode", selectedRow - 1).Trim();
            var whs = doc.GetValue("WhseCode", selectedRow - 1).Trim();
            var quantity = double.Parse(doc.GetValue("DocQuan", selectedRow - 1).Trim(),
                CultureInfo.InvariantCulture);

            // Column 36 of the selected row holds the count of serials already assigned; like
            // DocQuan, it is parsed with the invariant culture.
            double existingSerials = double.Parse(matrix.GetCellSpecific("36", selectedRow).Value, CultureInfo.InvariantCulture);
            System.Collections.Generic.List<BatchGeneratorMenuEventHandler.BatchGenerateItem> batchData = FormDataHolder.GetResource(itemEvent.FormUID,
                "BatchData");
            // FirstOrDefault takes the first entry whose item code and document line both match;
            // with no match, batchItem is null and no form opens.
            var batchItem =
                batchData.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);
            if (batchItem != null)
            {
                // This overwrites Quantity on the shared list entry with the number still to
                // generate, e.g. DocQuan 10 with 4 existing serials gives 6.
                batchItem.Quantity = quantity - existingSerials;
                // These static settings on GenerateSerialsForm are all assigned before LoadForm is
                // called.
                GenerateSerialsForm.Data = batchItem;
                GenerateSerialsForm.ParentFormType = GenerateSerialsForm.ParentType.SAP;
                GenerateSerialsForm.Whs = whs;
                GenerateSerialsForm.ParentFormUID = itemEvent.FormUID;

                var genSerForm = FormDispatcher.Dispatch("DORBEFEN_SerGenSP").LoadForm();
                // Recording the child's UID turns on the focus redirection in the close and
                // activate handlers.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = genSerForm.UniqueID;
            }
        }
    }
}
