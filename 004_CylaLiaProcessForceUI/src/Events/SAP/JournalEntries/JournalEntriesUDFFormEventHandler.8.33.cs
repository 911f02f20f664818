/*
 * Subscribes, through the EnableEvent attribute, to item events for the form type given as "-392",
 * overriding the focus, grid sort and item press hooks with empty bodies that do nothing. A
 * private helper turns a key string into an integer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.JournalEntries;
using CylaLia.ProcessForce.API.Menus;
using CylaLia.ProcessForce.API.UDOClasses;
using CylaLia.ProcessForce.UI.Forms.Features.JournalEntries;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Returns 0 when the text is null, empty, not numeric or outside the Int32 range. For
        /// example, "57" gives 57 and "57a" gives 0.
        /// </summary>
        private int ConvertStringToInt(string draftKey)
        {
            int res;
            // The success flag is ignored, because TryParse already sets the out value to 0 on
            // failure.
            Int32.TryParse(draftKey, out res);
            return res;
        }
    }
}
