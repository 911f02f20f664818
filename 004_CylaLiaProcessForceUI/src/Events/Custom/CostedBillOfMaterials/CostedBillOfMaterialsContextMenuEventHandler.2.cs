/*
 * Opens the costed bill of materials form from a "costedBom" context-menu click. The handler reads
 * the item code and revision from the row of the "data" grid that FormDataHolder records under
 * "rowNumber". It resolves that pair to a BOM code and loads the matching bill of materials
 * document. It then dispatches and loads the costed BOM form. The menu's after-click handler does
 * nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials;
using SAPbouiCOM;
using System;
using static CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials.CostedBillOfMaterialsForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials
{
    [EnableEvent("DORBEFEN_CostedBOM")]
    public class CostedBillOfMaterialsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Every other menu UID passes through untouched. Only "costedBom" reads the grid.
            if (menuEvent.MenuUID.Equals("costedBom"))
            {
                var dt = (menuEvent.CurrentForm.Items.Item("data").Specific as Grid).DataTable;
                // The row index is not taken from the event. It is read back from FormDataHolder
                // under this form type and the key "rowNumber", so some earlier handler must have
                // stored it there.
                var rowNumber = (int)FormDataHolder.GetResource("DORBEFEN_CostedBOM", "rowNumber");
                var itemCode = (string)GetValue(dt, rowNumber, "itemCode");
                var revCode = (string)GetValue(dt, rowNumber, "revTime");
                // The document is stored before the form is dispatched and loaded, so it is
                // already set when LoadForm runs.
                billOfMaterialsUdo = GetBillOfMaterialsUdo(itemCode, revCode);
                
                var costedBillOfMaterialsForm = FormDispatcher.Dispatch("DORBEFEN_CostedBOMForm");
                costedBillOfMaterialsForm.LoadForm();
            }
        }

        /// <summary>
        /// Maps the item and revision pair to a BOM code through Technology.GetBomCode. It then
        /// creates a bill of materials document and fills it by that key.
        /// </summary>
        private IBillOfMaterial GetBillOfMaterialsUdo(string itemCode, string revCode)
        {
            var bomCode = Technology.GetBomCode(itemCode: itemCode, revCode: revCode);
            var bomUdo = UdoFactoryClass.CreateDocument(documentType: ObjectTypes.BillOfMaterial) as IBillOfMaterial;
            bomUdo.GetByKey(bomCode);
            return bomUdo;
        }

        private dynamic GetValue(DataTable dt, int rowNumber, string columnUid)
        {
            return dt.GetValue(columnUid, rowNumber);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
