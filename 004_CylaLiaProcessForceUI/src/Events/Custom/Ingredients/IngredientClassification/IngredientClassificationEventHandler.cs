/*
 * Handles UI events for forms of type DORBEFEN_IgdClass. A choose-from-list pick copies the chosen
 * row's U_Code into U_ClassType on row 0 of the form's @DORBEFEN_OICS data source. Pressing the
 * link item reads that same field back, looks up the matching @DORBEFEN_OICT code and opens its
 * master-data form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI;

using CylaLia.Core.DI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    class IngredientClassificationEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose FormTypeEx matches exactly are claimed; every other form's events
            // are left to other handlers.
            var result = itemEvent.FormTypeEx == "DORBEFEN_IgdClass";

            return result;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_IGDClassTpe")
            {
                var dt = itemEvent.CFL_Event.SelectedObjects;

                // A null or empty selection writes nothing, so the current class type stays.
                if (dt != null && dt.Rows.Count > 0)
                {
                    string name = dt.GetValue("U_Code", 0).ToString();

                    // An empty U_Code also leaves the existing value untouched.
                    if (!string.IsNullOrEmpty(name))
                    {
                        itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OICS").SetValue("U_ClassType", 0, name);
                    }
                }
            }
            return;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkClsTpe")
            {
                string classType = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OICS").GetValue("U_ClassType", 0);
                // With no class type set, pressing the link opens nothing.
                if (!string.IsNullOrEmpty(classType))
                {
                    // The stored value is trimmed before it is matched against U_Code.
                    string clsTpeCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OICT", "U_Code", classType.Trim());

                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTCTE", clsTpeCode, ObjectTypes.IngredientClassificationType, false);
                }
            }
        }
    }
}
