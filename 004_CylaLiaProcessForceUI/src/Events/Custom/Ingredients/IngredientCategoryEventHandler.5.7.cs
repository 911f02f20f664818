/*
 * Registers, through the EnableEvent attribute, a handler for the form keyed
 * "DORBEFEN_IdgCategory" that overrides five before-event hooks of ApplicationItemEvent, all with
 * empty bodies. None of them calls the base method, so whatever the base class does for key
 * presses, menu highlighting, printing, print data and report editing is replaced by doing nothing
 * for this handler.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Controls;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Production.Pallet;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.DatabaseLogic.WorkInstructions;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Documents.Production.ProductionOrder;
using CylaLia.ProcessForce.API.Items.Resources;

using CylaLia.ProcessForce.API.Nomenclature;

using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UDO;

using System.ComponentModel;

using CylaLia.ProcessForce.API.Services;

using CylaLia.ProcessForce.CustomPropertyTable;

using CylaLia.ProcessForce.Logs;

using CylaLia.ProcessForce.API.WorkAreas;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /*
        Event handler for the `DORBEFEN_IdgCategory` UI form - Ingredient Category
    */
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent argument is passed by ref, but this body leaves it untouched, so the
        /// caller gets it back exactly as it was.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The class has no fields and no override reads or writes shared state, so any one of
        /// these hooks can be given a body without affecting the others.
        /// </summary>
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
