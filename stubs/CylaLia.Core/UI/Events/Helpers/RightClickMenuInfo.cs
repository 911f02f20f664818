// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Where the user right-clicked last: the framework notes it on every right click, before the
// handlers run, so the handlers of the context menu entries know the row.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events.Helpers
{
    public partial class RightClickMenuInfo
    {
        private static readonly RightClickMenuInfo instance = new RightClickMenuInfo();

        public static RightClickMenuInfo Instance => instance;

        public string FormUid { get; set; }

        public string ItemUid { get; set; }

        public string ColumnId { get; set; }

        public int Row { get; set; }

        public BoEventTypes EventType { get; set; }

        internal void Note(ContextMenuInfo eventInfo)
        {
            FormUid = eventInfo.FormUID;
            ItemUid = eventInfo.ItemUID;
            ColumnId = eventInfo.ColUID;
            Row = eventInfo.Row;
            EventType = eventInfo.EventType;
        }
    }
}
