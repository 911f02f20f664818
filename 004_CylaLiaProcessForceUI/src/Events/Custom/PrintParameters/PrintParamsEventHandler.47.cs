/*
 * Overrides the before-phase hooks of ApplicationItemEvent for item presses, key presses, focus
 * gained, focus lost and combo selection. Every override here has an empty body and calls no base
 * implementation, so the item event passed by ref is left unchanged.
 */
using CylaLia.Core.Callbacks.Dependencies;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;

using System.Resources;
 
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Navigation;

using CylaLia.Core;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Takes no arguments and sets no state, since the class declares no fields.
        /// </summary>
        public PrintParamsEventHandler() {
        
        }
        /// <summary>
        /// The return attribute gives PostSharp diagnostics the record format Event:{1}, and the
        /// same format is repeated on each override below.
        /// </summary>
        [return:RecordFormat("Event:{1}")] public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {

        }

        [return: RecordFormat("Event:{1}")] public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent) {

        }

        [return: RecordFormat("Event:{1}")] public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent) {

        }

        [return: RecordFormat("Event:{1}")] public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent) {

        }

        /// <summary>
        /// The combo-select hook is also empty, like the others.
        /// </summary>
        [return: RecordFormat("Event:{1}")] public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent) {

        }

    }  // internal class PrintParamsEventHandler : ApplicationItemEvent
}
