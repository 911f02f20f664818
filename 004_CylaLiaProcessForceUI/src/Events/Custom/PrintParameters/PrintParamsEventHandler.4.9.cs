/*
 * Cancels any pending row update on the print parameters form and returns it to its last selected
 * row whenever it is active during a deactivate, close, resize, key-down or menu-highlight event.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.UDF;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The check uses the application's active form, not the form named by FormUID, so
            // nothing happens while another form type is active.
            if (this.Application.Forms.ActiveForm is PrintParametersForm)
                ((PrintParametersForm)this.Application.Forms.ActiveForm).CancelRowUpdateAndGoToLastSelectedRow();
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (this.Application.Forms.ActiveForm is PrintParametersForm)
                ((PrintParametersForm)this.Application.Forms.ActiveForm).CancelRowUpdateAndGoToLastSelectedRow();
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (this.Application.Forms.ActiveForm is PrintParametersForm)
                ((PrintParametersForm)this.Application.Forms.ActiveForm).CancelRowUpdateAndGoToLastSelectedRow();
        }

        /// <summary>
        /// A key press also cancels the update, so the edit is dropped even without leaving the
        /// form.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (this.Application.Forms.ActiveForm is PrintParametersForm)
                ((PrintParametersForm)this.Application.Forms.ActiveForm).CancelRowUpdateAndGoToLastSelectedRow();
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (this.Application.Forms.ActiveForm is PrintParametersForm)
                ((PrintParametersForm)this.Application.Forms.ActiveForm).CancelRowUpdateAndGoToLastSelectedRow();
        }
    }
}
