/*
 * Handles item events on the nutrient form. Picking an ingredient category from a choose-from-list
 * stores its code on the nutrient record, and pressing the category link opens that category's
 * master data form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core.Config;
    using System;
    using CylaLia.ProcessForce.API.UI;

    [EnableEvent("DORBEFEN_Nutrient")]
    class NutrientEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Nutrient";
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the first selected row is used. An empty selection or an empty U_Code leaves
            // the stored category as it was.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_IgdCategory")
            {
                SAPbouiCOM.DataTable dt = itemEvent.CFL_Event.SelectedObjects;
                if (dt != null)
                {
                    if(dt.Rows.Count > 0)
                    {
                        string U_CatCode = dt.GetValue("U_Code",0).ToString();
                        if (!String.IsNullOrEmpty(U_CatCode))
                        {
                            itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONUT").SetValue("U_CatCode", 0, U_CatCode);
                        }

                    }
                }
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkCatCode")
            {
                string U_CatCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONUT").GetValue("U_CatCode",0);
                if (!String.IsNullOrEmpty(U_CatCode))
                {
                    // The stored code is trimmed and matched against U_Code in the category table.
                    // This gives the key that the opener needs, and an empty stored code opens
                    // nothing.
                    string DocEntry = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(String.Empty, "@DORBEFEN_OIGC", "U_Code", U_CatCode.Trim());
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", DocEntry, API.Core.ObjectTypes.ItemIngredientGroup, false);
                }
            }
        }
    }
}
