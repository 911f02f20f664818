/*
 * Reacts to SAP Business One UI item events for the form type named in the EnableEvent attribute
 * by overriding handlers of the ApplicationItemEvent base class. Every override calls its base
 * handler first. Before a print and before a right-click, it then clicks item PF_LID_3. Any
 * exception raised in a handler goes to MenuEventHandler.HandleException and is not rethrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Constants;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Menu.Events;
using CylaLia.Core.UI.SAP.Events;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Contexts;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnPrintBefore(FormUID, ref itemEvent);


                // This acts on SBODatabaseMenager.CurrentForm rather than the form named by
                // FormUID, so it clicks on whichever form that property holds when the event
                // fires.
                CylaLia.Core.DI.Database.SBODatabaseMenager.CurrentForm.Items.Item("PF_LID_3").Click();
            }
            catch (Exception ex)
            {
                // Because the exception is handed off and not rethrown, the handler returns
                // normally to the event source.
                MenuEventHandler.HandleException(ex);
            }
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the base behaviour runs here; nothing is added after print data.
                base.OnPrintDataAfter(FormUID, ref itemEvent);



            }
            catch (Exception ex)
            {
                MenuEventHandler.HandleException(ex);
            }
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnPrintDataBefore(FormUID, ref itemEvent);



            }
            catch (Exception ex)
            {
                MenuEventHandler.HandleException(ex);
            }
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnRightClickAfter(FormUID, ref itemEvent);


            }
            catch (Exception ex)
            {
                MenuEventHandler.HandleException(ex);
            }
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnRightClickBefore(FormUID, ref itemEvent);


                // This makes the same click as OnPrintBefore, here before the right-click is
                // processed.
                CylaLia.Core.DI.Database.SBODatabaseMenager.CurrentForm.Items.Item("PF_LID_3").Click();
            }
            catch (Exception ex)
            {
                MenuEventHandler.HandleException(ex);
            }
        }
    }
}
