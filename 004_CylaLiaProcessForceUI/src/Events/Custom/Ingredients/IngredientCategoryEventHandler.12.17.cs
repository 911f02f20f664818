/*
 * Attaches to the form named in EnableEvent and overrides five after-event hooks of
 * ApplicationItemEvent, each with an empty body that never calls the base implementation.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.DataEvents;
using CylaLia.Core.UI.Events.FormEvents;
using CylaLia.Core.UI.Events.ItemEvents;
using CylaLia.Core.UI.Events.MenuEvents;
using CylaLia.Core.UI.ItemManagers;
using CylaLia.Core.UI.ItemPropertyManagers;
using CylaLia.ProcessForce.Extensions;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using págJSON = System.Collections.Generic.List<System.Collections.Generic.List<System.String>>;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form registered as "DORBEFEN_IdgCategory"; events from other forms
    /// never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Called after a record is added. Because base is not called, nothing runs for this event
        /// here.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Update hook. It is likewise empty, so updates pass through with no handling.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Load hook. It does nothing, so loaded data reaches the form unchanged by this class.
        /// </summary>
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Picker hook. No base call happens, so any base handling is skipped.
        /// </summary>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
