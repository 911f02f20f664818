/*
 * Overrides five before-phase item event handlers of an application item event base class with
 * empty bodies, so click, double-click, matrix link, matrix collapse and validate events run no
 * code of their own here.
 */
using SAPbouiCOM;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Aspects;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The empty body leaves the ref itemEvent untouched, so the caller gets it back as passed.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
