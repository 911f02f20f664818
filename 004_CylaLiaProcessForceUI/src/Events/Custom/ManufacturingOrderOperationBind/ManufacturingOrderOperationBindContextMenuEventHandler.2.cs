using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal class ManufacturingOrderOperationBindContextMenuEventHandler : ApplicationContextMenuEvent

    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // StartsWith is used because the row index and grid letter are appended to this
            // prefix.
            if (menuEvent.MenuUID.StartsWith("_MOBindAOFCR"))
                OpenAllOperationsForComponentReport(menuEvent);
        }

        private void OpenAllOperationsForComponentReport(PMenuEvent menuEvent)
        {
            try
            {
                Double fullQuantity = 0;
                // The menu UID is "_MOBindAOFCR" followed by the row index and a one-letter grid
                // code. For example, "_MOBindAOFCR12I" gives grid "I" and row 12. Any letter other
                // than "I" selects the output grid.
                string grid = menuEvent.MenuUID.Substring(menuEvent.MenuUID.Length - 1);
                // If the characters between the prefix and the grid letter are not numeric,
                // Convert throws, and the catch below reports the error.
                int index = Convert.ToInt32(menuEvent.MenuUID.Substring(0, menuEvent.MenuUID.Length - 1).Replace("_MOBindAOFCR", ""));
                Items gridItemOut = menuEvent.CurrentForm.Items;
                Grid gridObject = (grid == "I") ? gridItemOut.Item("OBSelInGrd").Specific : gridItemOut.Item("OBSelOutGr").Specific;
                DataTable dtGrid = gridObject.DataTable;
                int baseLine = dtGrid.GetValue("U_BaseLine", index);
                string itemType = dtGrid.GetValue("U_ItemType", index);
                ManufacturingComponentType manufacturingComponentType = ManufacturingComponentType.Input;
                // Unknown item types skip the report silently, so the user sees nothing happen.
                if (GetManufacturingComponentType(itemType, out manufacturingComponentType))
                {
                    IManufacturingOrder udo = (IManufacturingOrder)FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "udo");
                    fullQuantity = GetFullQuantityOfMOComponent(udo, itemType, baseLine);
                    // Zero means either no order line matched the type and base line, or that
                    // line's result is zero. In both cases no report is opened.
                    if (fullQuantity != 0)
                    {
                        Form activeForm = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm();
                        activeForm.DataSources.UserDataSources.Item("MOorBOM").Value = "MO";
                        // Only operation rows of the same component kind and base line are passed,
                        // so the report lists every operation using that one component.
                        ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(activeForm, udo, udo.RoutingOperationInputOutput.Where(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLine).ToList(), fullQuantity);
                        // The new form keeps the calling form's UID and the order object so that
                        // its own handlers can reach them later.
                        FormDataHolder.SetResource(activeForm.UniqueID, "parentForm", menuEvent.CurrentForm.UniqueID);
                        FormDataHolder.SetResource(activeForm.UniqueID, "MO", udo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is registered and shown instead of propagating out of the menu
                // event.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public static bool GetManufacturingComponentType(string itemType, out ManufacturingComponentType manufacturingComponentType)
        {
            switch (itemType)
            {
                case "IT":
                    {
                        manufacturingComponentType = ManufacturingComponentType.Input;
                        return true;
                    }
                case "CP":
                    {
                        manufacturingComponentType = ManufacturingComponentType.Cooproduct;
                        return true;
                    }
                case "SC":
                    {
                        manufacturingComponentType = ManufacturingComponentType.Scrap;
                        return true;
                    }
                case "PH":
                    {
                        manufacturingComponentType = ManufacturingComponentType.Phantom;
                        return true;
                    }
                default:
                    {
                        // Input is assigned only because an out parameter must be set. Callers
                        // must rely on the false return, not on this value.
                        manufacturingComponentType = ManufacturingComponentType.Input;
                        return false;
                    }
            }
        }

        public static double GetFullQuantityOfMOComponent(IManufacturingOrder udo, string itemType, int baseLine)
        {
            switch (itemType)
            {
                case "IT":
                // Long type names are also matched here. From this handler only the short codes
                // arrive, because GetManufacturingComponentType has already rejected every other
                // value.
                case "Item":
                    {
                        if (udo.Items.Any(x => x.U_LineNum == baseLine))
                            return udo.Items.First(x => x.U_LineNum == baseLine).U_Result;
                        break;
                    }
                case "CP":
                case "Cooproduct":
                    {
                        if (udo.Coproducts.Any(x => x.U_LineNum == baseLine))
                            return udo.Coproducts.First(x => x.U_LineNum == baseLine).U_Result;
                        break;
                    }
                case "SC":
                case "Scrap":
                    {
                        if (udo.Scraps.Any(x => x.U_LineNum == baseLine))
                            return udo.Scraps.First(x => x.U_LineNum == baseLine).U_Result;
                        break;
                    }
                case "PH":
                case "Phantom":
                    {
                        if (udo.Phantoms.Any(x => x.U_LineNum == baseLine))
                            return udo.Phantoms.First(x => x.U_LineNum == baseLine).U_Result;
                        break;
                    }
            }
            return 0;
        }
    }
}
