/*
 * Handles item events for one form type by overriding five after-event callbacks, each of which
 * only forwards its arguments unchanged to the base ApplicationItemEvent method. The handler adds
 * no logic of its own; what sets it apart from the base class is the PostSharp Log attribute on
 * each override.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Queries.Database.FormQueries;
using SAPbobsCOM;
using CylaLia.Core.Common;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to form type "DORBEFEN_IdgCategory" only; item events from other forms never
    /// reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [LogLevel("E")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed on by ref, so any change the base method makes to it reaches the
        /// caller; the same holds for every override below.
        /// </summary>
        [Log(AttributePriority = 1)]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnKeyDownAfter(FormUID, ref itemEvent);          
        }
        [Log(AttributePriority = 1)]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusAfter(FormUID, ref itemEvent);
        }

        [Log(AttributePriority = 1)]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusAfter(FormUID, ref itemEvent);
        }
        [Log(AttributePriority = 1)]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Deleting any of these overrides would drop its Log attribute, while the base handling
        /// for that event would still run.
        /// </summary>
        [Log(AttributePriority = 1)]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);
        }
    }
}
