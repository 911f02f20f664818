/*
 * Intercepts the form of type 41 so that users holding one of four listed licences get the custom
 * serial generator instead of the standard action. On load it adds a "ChildUID" user data source
 * and stores the current OnOpenBatchSelectorData under "BatchData" for this form. Pressing item
 * "44", or selecting entry 0 of combo "234000003", opens GenerateSerialsForm through
 * OpenBatchCreator and records the new form's UID in ChildUID. While ChildUID is set, closing or
 * activating this form is cancelled and the child form is selected instead. Other licences let the
 * standard action run and start a task that repositions and shows the active form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CylaLia.Core.Application;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Grid.CellInfos;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Documents.SAP.AdditionalCosts;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchSelector
{
    [EnableEvent("21")]
    class SerialsSelectorEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any exception here, such as a failed lookup of the data source or of the child
                // form, is ignored and the close proceeds.
                var childUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(childUID))
                {
                    ConnectionHolder.Application.Forms.Item(childUID).Select();
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                
            }
        }
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var childUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(childUID))
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(childUID).Select();
                }
            }
            catch
            {

            }
        }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The 120-character data source holds the unique ID of the generator form opened from
            // here.
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 120);
            // The static value is captured at load time, so OpenBatchCreator later reads this
            // form's copy rather than whatever the static holds then.
            FormDataHolder.SetResource(FormUID, "BatchData", BatchGenerateHandling.BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData);
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "44")
            {
                var lic = PermissionsManager.ReturnUserLicence();
                // The licence "None" and any licence not in the list fall through to the standard
                // behaviour below.
                if (lic != "None")
                {
                    if (lic == "CT_LimitedCrm" || lic == "CT_LimitedFinancial" || lic == "CT_LimitedLogistics" || lic == "CT_Professional")
                    {
                        OpenBatchCreator(itemEvent);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                // The standard press continues, and the delayed task then makes the window it
                // opens visible.
                SetBubbleEvent(true);
                            
                var task = new Task(MakeSapWindowVisible); 
                task.Start();
            }
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "234000003")
            {
                var lic = PermissionsManager.ReturnUserLicence();
                if (lic != "None")
                {
                    if (lic == "CT_LimitedCrm" || lic == "CT_LimitedFinancial" || lic == "CT_LimitedLogistics" || lic == "CT_Professional")
                    {
                        // For entries other than 0, a listed licence returns without changing the
                        // bubble flag and without starting the visibility task.
                        if (itemEvent.PopUpIndicator == 0)
                        {
                            OpenBatchCreator(itemEvent);
                            SetBubbleEvent(false);
                        }
                        return;
                    }
                }
                SetBubbleEvent(true);

                var task = new Task(MakeSapWindowVisible);
                task.Start();
            }
        }
        


        /// <summary>
        /// Runs on a thread-pool task. The 500 ms sleep gives the standard action time to open its
        /// form; whichever form is active afterwards is moved to left 300, top 10 and made visible.
        /// </summary>
        private void MakeSapWindowVisible()
        {
            Thread.Sleep(500);
            SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            frm.Left = 300;
            frm.Top = 10;
            frm.VisibleEx = true;
            frm.Visible = true;

        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 41;
        }

        private void OpenBatchCreator(PItemEvent itemEvent)
        {
            var dbDocLine = itemEvent.CurrentForm.DataSources.DBDataSources.Item("SBDR");
            var matrix = itemEvent.CurrentForm.Items.Item("43").Specific as SAPbouiCOM.Matrix;
            // Nothing happens when no row is selected, meaning the result is below 1.
            int selectedRow = matrix.GetNextSelectedRow();
            if (selectedRow < 1)
                return;
            // Matrix rows are 1-based while DBDataSource offsets are 0-based, hence selectedRow -
            // 1 for the SBDR reads.
            int lineNum = Convert.ToInt32(dbDocLine.GetValue("LineNum", selectedRow - 1).Trim());
            string itemCode = dbDocLine.GetValue("ItemCode", selectedRow - 1).Trim();
            string whsCode = dbDocLine.GetValue("WhseCode", selectedRow - 1).Trim();
            // Both quantities are parsed with the invariant culture, so a value such as "5.000000"
            // reads as 5 regardless of the user's locale.
            double qty = Double.Parse(dbDocLine.GetValue("DocQuan", selectedRow - 1).Trim(), CultureInfo.InvariantCulture);
            double quantitySelected = double.Parse(matrix.GetCellSpecific("36", selectedRow).Value, CultureInfo.InvariantCulture);
            // The batch entry is matched on item code and document line number. If there is no
            // match, no generator form opens.
            var batchInformation = ((List<BatchGenerateHandling.BatchGeneratorMenuEventHandler.BatchGenerateItem>)FormDataHolder.GetResource(itemEvent.FormUID, "BatchData")).FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);
            if (batchInformation != null)
            {
                // This changes the shared entry in the stored list. For example, a document
                // quantity of 10 with 4 already selected in column "36" hands the generator 6.
                batchInformation.Quantity = qty - quantitySelected;
                // These static fields carry the data, warehouse and parent form to
                // GenerateSerialsForm and are all assigned before LoadForm is called.
                CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials.GenerateSerialsForm.Data = batchInformation;
                CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials.GenerateSerialsForm.ParentFormType = CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials.GenerateSerialsForm.ParentType.SAP;
                CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials.GenerateSerialsForm.Whs = whsCode;
                CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials.GenerateSerialsForm.ParentFormUID = itemEvent.FormUID;


                SAPbouiCOM.Form frm = FormDispatcher.Dispatch("DORBEFEN_SerGenSP").LoadForm();
                // Recording the child's UID turns on the close and activate redirection handled
                // above.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = frm.UniqueID;


            }
        }
    }

}
