#if S160 && V2022
#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

       
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

       
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {

       
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {

       
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {

       
        }


    }
}
#pragma warning restore 1591
#endif
