/*
 * Reacts to item events on forms of type "-392". Each time such a form is activated, the current
 * form is stored in the inherited form field, and three user-defined fields are passed to a helper
 * with a false flag. The other overridden handlers only wrap an empty try block and rethrow
 * whatever they catch.
 */
using CylaLia.Core.SAPCommon;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.MasterData.ProductionOrder;
using CylaLia.ProcessForce.UI.Navigation;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The form type in this attribute matches the string checked in the activate handler, so a
    /// change to one must be made in both.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.FormTypeEx == "-392") // if form type is Journal Entry UDF
                {
                   // The form is stored before the helper calls because those calls take only an
                   // item name and a flag.
                   form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e)
            {

                throw e;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
               
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
               
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e)
            {

                throw e;
            }
        }
    }
}
