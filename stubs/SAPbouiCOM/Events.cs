// Stand-in for the ERP client's UI API (SAPbouiCOM): the event objects the client passes to an add-on.
namespace SAPbouiCOM
{
    /// <summary>An event on a form or one of its items.</summary>
    public partial class ItemEvent
    {
        public string FormUID { get; internal set; }
        public string FormTypeEx { get; internal set; }
        public int FormType { get; internal set; }
        public int FormTypeCount { get; internal set; }
        public int FormMode { get; internal set; }
        public string ItemUID { get; internal set; }
        public string ColUID { get; internal set; }
        public int Row { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
        public bool InnerEvent { get; internal set; }
        public bool ItemChanged { get; internal set; }
        public int PopUpIndicator { get; internal set; }
        public int CharPressed { get; internal set; }
        public BoModifiersEnum Modifiers { get; internal set; }

        internal static ItemEvent For(Form form, BoEventTypes type, bool before, string itemUid = "", string colUid = "", int row = -1)
        {
            var e = type == BoEventTypes.et_CHOOSE_FROM_LIST ? new ChooseFromListEventClass() : new ItemEvent();
            e.Fill(form, type, before, itemUid, colUid, row);
            return e;
        }

        internal void Fill(Form form, BoEventTypes type, bool before, string itemUid, string colUid, int row)
        {
            FormUID = form.UniqueID;
            FormTypeEx = form.TypeEx;
            FormType = form.Type;
            FormTypeCount = form.TypeCount;
            FormMode = (int)form.Mode;
            EventType = type;
            BeforeAction = before;
            ActionSuccess = !before;
            ItemUID = itemUid ?? string.Empty;
            ColUID = colUid ?? string.Empty;
            Row = row;
        }
    }

    /// <summary>A choose-from-list event: the item event of the list, with the rows the user chose
    /// (an interface, as in the client's API, so that other item events can be cast to it).</summary>
    public partial interface ChooseFromListEvent : IChooseFromListEvent
    {
    }

    /// <summary>The client's choose-from-list event.</summary>
    public partial class ChooseFromListEventClass : ItemEvent, ChooseFromListEvent
    {
        public string ChooseFromListUID { get; internal set; }
        public DataTable SelectedObjects { get; internal set; }
    }

    public partial interface IChooseFromListEvent
    {
        string ChooseFromListUID { get; }
        DataTable SelectedObjects { get; }
        bool BeforeAction { get; }
        string ItemUID { get; }
        int Row { get; }
        string ColUID { get; }
        string FormUID { get; }
        int FormMode { get; }
        bool ActionSuccess { get; }
    }

    /// <summary>A click on a menu entry.</summary>
    public partial class MenuEvent
    {
        public string MenuUID { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool InnerEvent { get; internal set; }
    }

    /// <summary>An action on the data of a form bound to a business object (add, update, delete, load).</summary>
    public partial class BusinessObjectInfo
    {
        public string FormUID { get; internal set; }
        public string FormTypeEx { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
        public string Type { get; internal set; }
        public string ObjectKey { get; internal set; }
    }

    /// <summary>A right click on a form, item or matrix cell.</summary>
    public partial class ContextMenuInfo
    {
        public string FormUID { get; internal set; }
        public string ItemUID { get; internal set; }
        public string ColUID { get; internal set; }
        public int Row { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
        public int TypeEx { get; internal set; }
    }

    /// <summary>The layout key asked for when a form is printed.</summary>
    public partial class LayoutKeyInfo
    {
        public string FormUID { get; internal set; }
        public string ReportTypeCode { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public string LayoutKey { get; set; }
    }
}
