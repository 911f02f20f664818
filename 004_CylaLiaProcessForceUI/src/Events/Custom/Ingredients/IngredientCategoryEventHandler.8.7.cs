/*
 * Declares an item-event handler for the ingredient category form; its key-down, focus,
 * combo-select and click overrides all have empty bodies, so these after-events do no work here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database.QueryTransformations;
using CylaLia.ProcessForce.UI.Services;
using CylaLia.ProcessForce.API.EntityClasses.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.DI;
using CylaLia.Core.DI.UDO;
using CylaLia.ProcessForce.Forms.UDO_UI;
using CylaLia.Core.UI.Forms.Interfaces;
using SAPbouiCOM;
using CylaLia.ProcessForce.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Subscribes this handler only to form events for the DORBEFEN_IdgCategory table; events from
    /// other forms never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        
        /// <summary>
        /// An empty override means the base ApplicationItemEvent code for this event is not run,
        /// and FormUID and itemEvent go unused.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// itemEvent is passed by ref but left unchanged, so callers get the event back as sent.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
