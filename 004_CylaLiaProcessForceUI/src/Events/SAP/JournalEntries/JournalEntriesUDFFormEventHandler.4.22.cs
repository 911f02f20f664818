/*
 * Handles events for form type "-392": after that form activates, it passes false to
 * EnableDisableUDFFormItem for three user-defined fields, while the other overrides do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;
    
    
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The form type is checked again here, so activating any other form type leaves the form
        /// field and all three items untouched.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent) { if (itemEvent.FormTypeEx == "-392") { form = itemEvent.CurrentForm; EnableDisableUDFFormItem("U_TransType", false); EnableDisableUDFFormItem("U_BaseRef", false); EnableDisableUDFFormItem("U_BaseJERef", false); } }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent) { }
    }
}
