/*
 * Forwards menu-click, picker-click and print events from a journal entries UDF form to its parent
 * form. The parent is looked up from the form UID and the event, then cast to UdfFormBase. Each
 * handler first sets the parent's bubble flag, false in a before handler and true in an after
 * handler. It then calls the matching Do method, passing true before and false after. Any
 * exception, including a failed cast, is logged and not rethrown.
 */
using CylaLia.Core.Events;
using CylaLia.Core.Events.Arguments;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms.CustomForms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    internal partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The menu ID passed on is itemEvent.EventItem.UniqueID, while the picker and print
        /// handlers pass itemEvent.ItemUID.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var poParent = (UdfFormBase)FormBase.GetParentForm(FormUID, itemEvent);
                // The flag is set before DoMenuClick runs, so the parent's handler starts with it
                // already true.
                poParent.SetBubbleEvent(true);
                poParent.DoMenuClick(FormUID, itemEvent.EventItem.UniqueID, false);
            }
            catch (Exception Ex)
            {
                // The exception is only logged, so it never reaches the code that raised the
                // event.
                Log.Error.WriteException(Ex);
            }
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var poParent = (UdfFormBase)FormBase.GetParentForm(FormUID, itemEvent);
                // The flag is set to false and the true argument marks the before phase.
                poParent.SetBubbleEvent(false);
                poParent.DoMenuClick(FormUID, itemEvent.EventItem.UniqueID, true);
            }
            catch (Exception Ex)
            {
                Log.Error.WriteException(Ex);
            }
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var poParent = (UdfFormBase)FormBase.GetParentForm(FormUID, itemEvent);
                poParent.SetBubbleEvent(true);
                poParent.DoPickerClicked(FormUID, itemEvent.ItemUID, false);
            }
            catch (Exception Ex)
            {
                Log.Error.WriteException(Ex);
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var poParent = (UdfFormBase)FormBase.GetParentForm(FormUID, itemEvent);
                poParent.SetBubbleEvent(false);
                poParent.DoPickerClicked(FormUID, itemEvent.ItemUID, true);
            }
            catch (Exception Ex)
            {
                Log.Error.WriteException(Ex);
            }
        }

        /// <summary>
        /// Print is handled only in its after phase here.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var poParent = (UdfFormBase)FormBase.GetParentForm(FormUID, itemEvent);
                poParent.SetBubbleEvent(true);
                poParent.DoPrint(FormUID, itemEvent.ItemUID, false);
            }
            catch (Exception Ex)
            {
                Log.Error.WriteException(Ex);
            }
        }
    }
}
