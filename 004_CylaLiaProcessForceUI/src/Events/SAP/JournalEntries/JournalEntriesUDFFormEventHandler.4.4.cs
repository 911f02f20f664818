/*
 * After a form of type "-392" is activated, makes three user-defined fields read-only on it. The
 * remaining overrides have empty try blocks whose catch only rethrows, so they add no behavior.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The check repeats the type named in the attribute, so activation of any other
                // form type changes nothing.
                if (itemEvent.FormTypeEx == "-392")
                {
                    // The form is stored first because the helper below receives only an item name
                    // and acts on this stored form.
                    form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception e)
            {

                // A bare throw passes the exception on with its original stack trace.
                throw;
            }



        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


            }
            catch (Exception e)
            {

                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


            }
            catch (Exception e)
            {

                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


            }
            catch (Exception e)
            {

                throw;
            }
        }

        
       
        /// <summary>
        /// Adding data to the form triggers no extra work here.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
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
