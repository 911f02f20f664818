/*
 * Makes three user-defined fields read-only on forms of extended type "-392" whenever such a form
 * is activated. The activate-after handler saves the event's current form in a field and then
 * calls the helper once per field to disable it. The other event overrides have empty bodies.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Shared between the activate handler and the helper. It must be assigned before the
        /// helper runs.
        /// </summary>
        private SAPbouiCOM.Form form;

        /// <summary>
        /// Looks up the item by UID on the stored form and sets its Enabled flag.
        /// </summary>
        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            form.Items.Item(itemUID).Enabled = enable;
        }

        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                 // For any other form type, the stored form stays as it was and no fields are
                 // locked.
                 if (itemEvent.FormTypeEx == "-392")
                {
                    // Assigned first because each helper call below reads this field.
                    form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// This and the remaining handlers have empty try blocks. Their catch clauses only rethrow,
        /// so the handlers have no effect.
        /// </summary>
        public override void OnFormActivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
              
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
              
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
             
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
