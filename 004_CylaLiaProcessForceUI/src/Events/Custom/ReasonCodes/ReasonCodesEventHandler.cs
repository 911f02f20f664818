/*
 * After a choose-from-list pick on the reason-codes form, the first selected row's reason group
 * code is written into the form through a reason code document. A form showing a saved record is
 * then switched to update mode. Errors are reported through ExceptionHandler and are not rethrown.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ReasonCode;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonCodes
{
	[EnableEvent("DORBEFEN_ReasonCodes")]
	class ReasonCodesEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public ReasonCodesEventHandler() : base() { }
		#endregion
		#region Methods

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
            Form frm = itemEvent.CurrentForm;
            // Freezing holds off redraws while several fields change, and the finally block
            // unfreezes the form even after an early return or an error.
            frm.Freeze(true);
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // A list closed without a pick leaves the form as it is.
                if (cflEvent == null || cflEvent.SelectedObjects == null) { return; }
                DataTable objects = cflEvent.SelectedObjects;
                // Only row 0 is read, so any further selected rows are ignored.
                string code = (string)objects.GetValue("U_ReasonGrpCode", 0);
                if (string.IsNullOrEmpty(code)) { return; }
                var rc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.typeReasonCodes) as IReasonCode;
                // A factory result that is not an IReasonCode becomes an exception, which the
                // catch below reports.
                if (rc == null) { throw new System.NullReferenceException(); }
                // The document is filled from the form first, so it carries the form's current
                // values and only U_ReasonGroup is replaced before the write-back.
                rc.LoadFromForm(frm);
                rc.U_ReasonGroup = code;
                rc.LoadToForm(frm);
                // A saved record in OK mode that receives a new group value moves to update mode,
                // so the change can be saved like a user edit.
                if (frm.Mode == BoFormMode.fm_OK_MODE) { frm.Mode = BoFormMode.fm_UPDATE_MODE; }
            }
            catch (System.Exception ex) { ExceptionHandler.RegisterError(ex.Message, true, ex); }
            finally { frm.Freeze(false); }

        }

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// This check matches the form type in the EnableEvent attribute.
			return itemEvent.FormTypeEx.Equals("DORBEFEN_ReasonCodes");
		}

		#endregion
	}
}
