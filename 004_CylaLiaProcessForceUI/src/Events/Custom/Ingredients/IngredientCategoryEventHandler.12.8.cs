/*
 * Handles item events for the form type "DORBEFEN_IdgCategory", which both the attribute and
 * HandleEvent name. HandleEvent claims an event only when its FormTypeEx equals that string. The
 * grid-sort-after and every-event overrides have empty bodies, so matched events get no work from
 * this class.
 */
using SAPbouiCOM;

using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menus;

using CylaLia.ProcessForce.API;

using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Core.Collections;

using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.ProcessForce.API.Exceptions;

using CylaLia.Core.UI.Events.Extensions;
using CylaLia.ProcessForce.UI.Events.Syncronization;
using CylaLia.ProcessForce.API.Forms;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;
using IForm = CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact, case-sensitive comparison: any other form type, including one with
            // different letter case, returns false.
            return itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
