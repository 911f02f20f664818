/*
 * Handles the "costedBom" context-menu click on the costed BOM form. Before the click is
 * processed, it reads the grid row stored in FormDataHolder, loads the matching bill of materials
 * by item code and revision, passes it to CostedBillOfMaterialsForm through a static field, and
 * then opens that form. The row number must already be stored under the form's key when the menu
 * fires.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using static CylaLia.Core.UI.Events.EventAttributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials
{
    [ExtreemeLog, EnableEvent(formUniqueID: "DORBEFEN_CostedBOM")]
    public class CostedBillOfMaterialsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.Equals("costedBom"))
            {
                Grid grid = menuEvent.CurrentForm.Items.Item("data").Specific as Grid;
                DataTable dataTable = grid.DataTable;
                // Uses the row recorded earlier under this form's key, not the grid's current
                // selection.
                int rowNumber = (int) FormDataHolder.GetResource(
                        "DORBEFEN_CostedBOM",
                        "rowNumber");
                string itemCode = (string) GetValue(dataTable, rowNumber, "itemCode");
                string revTime = (string) GetValue(dataTable, rowNumber, "revTime");
                // Sets the static field before LoadForm so the new form can read the document when
                // it opens.
                CostedBillOfMaterialsForm.billOfMaterialsUdo = GetBillOfMaterialsUdo(itemCode, revTime);
                FormDispatcher.Dispatch("DORBEFEN_CostedBOMForm").LoadForm(null);
            }
        }

        private IBillOfMaterial GetBillOfMaterialsUdo(string itemCode, string revCode)
        {
            string bomCode = ItemUtils.Technology.GetBomCode(string.Empty, itemCode, revCode);

            var bomUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
            ((IUDOBean) bomUdo).GetByKey(bomCode);

            return bomUdo;
        }

        /// <summary>
        /// Returns the cell as dynamic, so callers cast it themselves.
        /// </summary>
        private dynamic GetValue(DataTable dt, int rowNumber, string columnUid)
        {
            return dt.GetValue(columnUid, rowNumber);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.Equals("costedBom"))
            {
            }
        }
    }
}
