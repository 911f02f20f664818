/*
 * After a choose-from-list pick on the reason codes form, copies the chosen group code into a
 * reason code document and writes it back to the form. An unchanged form is moved into update
 * mode. All errors are swallowed silently, and the form stays frozen for the whole step.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ReasonCode;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonCodes
{
    [EnableEvent("DORBEFEN_ReasonCodes")]
    class ReasonCodesEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form activeForm = itemEvent.CurrentForm;
            // The freeze happens before the try block, and the finally block always undoes it.
            activeForm.Freeze(true);

            try
            {
                var cflEvent = itemEvent.CFL_Event;

                // A missing choose-from-list payload is turned into an exception, which jumps to
                // the silent catch, so the form is left unchanged.
                if (cflEvent == null)
                {
                    activeForm.Freeze(false);
                    throw new NullReferenceException();
                }

                DataTable _dataTable = cflEvent.SelectedObjects;
                // Only the first selected row (index 0) is read; any other selected rows are
                // ignored.
                string groupCode = _dataTable.GetValue("U_ReasonGrpCode", 0);

                // An empty group code aborts the step before the document or the form is touched.
                if (string.IsNullOrEmpty(groupCode))
                    throw new NullReferenceException();

                IReasonCode reasonCode = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ReasonCode) as IReasonCode;

                if (reasonCode == null)
                    throw new NullReferenceException();

                ((UIUDOBean)reasonCode).LoadFromForm(activeForm);

                // Because the form values were loaded first, only the group field changes, and the
                // other fields keep what the user entered.
                reasonCode.U_ReasonGroup = groupCode;
                ((UIUDOBean)reasonCode).LoadToForm(activeForm);

                // Only OK mode is switched, so the pick can be saved; a form in add mode stays in
                // add mode.
                if (activeForm.Mode == BoFormMode.fm_OK_MODE)
                    activeForm.Mode = BoFormMode.fm_UPDATE_MODE;

            }
            catch (API.Core.UDOException)
            {

            }
            catch (Exception)
            {

            }
            finally
            {
                // This runs after either catch as well, so the form is always unfrozen.
                activeForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_ReasonCodes");
        }
    }
}
