/*
 * Reacts to activation of forms of type "-392", the type registered through EnableEvent. It stores
 * the activated form in the inherited form field, then passes false to EnableDisableUDFFormItem
 * for the U_TransType, U_BaseRef and U_BaseJERef items. The other overridden hooks do no work of
 * their own.
 */
#region using directives

using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.DI;
using SAPbouiCOM.Framework;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The check repeats the type given to EnableEvent, so the items are touched only
                // when the activated form is of that type.
                if (itemEvent.FormTypeEx == "-392")
                {
                    // Assigned before the calls below, which take no form argument.
                    form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception ex)
            {

                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }

        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {

                throw;
            }

        }

        public override void OnFormDataAddAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {

                throw;
            }
        }

    }
}
