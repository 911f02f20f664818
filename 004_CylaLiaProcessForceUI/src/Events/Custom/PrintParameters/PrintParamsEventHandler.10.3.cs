/*
 * Subclasses ApplicationItemEvent and overrides five after-event handlers (resize, key down, menu
 * highlight, print and print data), each with an empty body, so these events reach this handler
 * and nothing happens here.
 */
using CylaLia.Core;
using CylaLia.Core.Data;
using CylaLia.Core.DI;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Editor;
using CylaLia.Core.UI.Events;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremeLogger]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so whatever the base versions of these five handlers
        /// do does not run for this class.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
