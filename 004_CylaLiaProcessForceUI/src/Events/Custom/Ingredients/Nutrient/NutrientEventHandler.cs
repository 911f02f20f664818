/*
 * Handles UI events for forms of type "DORBEFEN_Nutrient" and links a nutrient to its ingredient
 * category. Picking a category from the choose-from-list stores that category's code in the
 * nutrient's U_CatCode field. Pressing the category link later reads that field back and opens the
 * matching category master data form.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    class NutrientEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The event is claimed only on an exact match of the form type string.
            var isHandled = itemEvent.FormTypeEx == "DORBEFEN_Nutrient";

            return isHandled;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_IgdCategory")
            {
                var selectedObjects = itemEvent.CFL_Event.SelectedObjects;
                // Only the first selected row is used, and an empty or null selection leaves the
                // field unchanged.
                if (selectedObjects != null && selectedObjects.Rows.Count > 0)
                {
                    string value = selectedObjects.GetValue("U_Code", 0).ToString();
                    if (!string.IsNullOrEmpty(value))
                    {
                        // This writes row 0 of @DORBEFEN_ONUT, the same field the link handler
                        // reads.
                        itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONUT").SetValue("U_CatCode", 0, value);
                    }
                }
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "lnkCatCode")
            {
                var category = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONUT").GetValue("U_CatCode", 0);
                if (!string.IsNullOrEmpty(category))
                {
                    // The trimmed category is looked up by U_Code in @DORBEFEN_OIGC, and the code
                    // found there identifies the master data form to open.
                    var code = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIGC", "U_Code", category.Trim());
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", code);
                }
            }
        }
    }
}
