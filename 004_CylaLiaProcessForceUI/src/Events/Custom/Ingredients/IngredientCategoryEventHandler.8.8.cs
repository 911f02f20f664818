/*
 * Handles the after-stage of close, resize, key-down, menu-highlight and print events for forms
 * bound by the attribute below, passing each one straight to the ApplicationItemEvent base. The
 * form gets the base handling with nothing added, and no state is kept between events.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.Controls;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Common;
using CylaLia.Core.UI.Mapping;
using System.Windows.Forms;

using ProcessForce = CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.CfL.ProcRouting;
using CylaLia.ProcessForce.API.Extensions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; events from other form types never
    /// reach these overrides.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Every override here has the same shape: it passes the form UID and the event by
        /// reference, so any change the base makes to itemEvent reaches the caller.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Removing this call would skip whatever the base does after a form closes.
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Like the other overrides, this adds no work before or after the base call.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }
    }
}
