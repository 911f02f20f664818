/*
 * Overrides five after-event handlers of ApplicationItemEvent with empty bodies, so focus,
 * combo-select, click and double-click events take no action in this class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Menus;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Events.BaseClasses;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters{
    internal class PrintParamsEventHandler : ApplicationItemEvent{

        /// <summary>
        /// Each handler gets the form UID and the event by reference, but none reads or changes
        /// either.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent){

        }
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent){

        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent){

        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent){

        }
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent){
            
        }

    }
    }
