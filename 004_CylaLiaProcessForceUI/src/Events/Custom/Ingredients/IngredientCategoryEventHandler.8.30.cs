/*
 * Handles the item events of one form type, which the EnableEvent attribute selects, by overriding
 * five after-the-fact callbacks from ApplicationItemEvent with empty bodies; the only work done is
 * what the PostSharp Log aspect weaves around each call.
 */
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Dialogs;
using CylaLia.ProcessForce.UI.Constant;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.Common;
using CylaLia.Core.SAP.Standard;
using SAP = SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; the class adds no behaviour, so
    /// each override exists only so the Log aspect records the call.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these bodies calls base, so whatever ApplicationItemEvent does for these events
        /// does not run for this form.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// itemEvent is passed by ref but left unchanged, so callers see the same event data after
        /// the call.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
