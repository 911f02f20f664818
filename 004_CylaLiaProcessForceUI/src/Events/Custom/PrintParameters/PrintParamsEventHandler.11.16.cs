/*
 * Overrides five after-event hooks inherited from ApplicationItemEvent with empty bodies that
 * never call the base implementation, so these events do nothing here.
 */
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.CodeDom.Compiler;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters {
    using CylaLia.Core.UI.Events;
    /// <summary>
    /// Code added to any of these hooks replaces the base class behavior unless it calls the base
    /// method itself.
    /// </summary>
    internal class PrintParamsEventHandler: ApplicationItemEvent {
        
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
        }
        
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent) {
        }
        
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent) {
        }
        
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent) {
        }
        
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent) {
        }
    }
}
