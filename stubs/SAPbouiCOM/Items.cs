// Stand-in for the ERP client's UI API (SAPbouiCOM): the items of a form.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    /// <summary>The items of a form, in the order they were added.</summary>
    public partial class Items : IEnumerable
    {
        private readonly Form form;
        private readonly List<Item> items = new List<Item>();

        internal Items(Form form)
        {
            this.form = form;
        }

        public int Count
        {
            get { lock (ClientCalls.Lock) return items.Count; }
        }

        /// <summary>An item by UID (string) or position (int).</summary>
        public Item Item(object name)
        {
            lock (ClientCalls.Lock) return ItemOf(name);
        }

        private Item ItemOf(object name)
        {
            if (name is int i)
            {
                if (i < 0 || i >= items.Count) throw new ComException("Item - Invalid index: " + i);
                return items[i];
            }
            var uid = Convert.ToString(name);
            var item = Find(uid);
            if (item == null) throw new ComException("Item - Invalid item: " + uid + " (form " + form.TypeEx + ")");
            return item;
        }

        public Item Add(string UniqueID, BoFormItemTypes Type)
        {
            lock (ClientCalls.Lock) return AddItem(UniqueID, Type);
        }

        private Item AddItem(string UniqueID, BoFormItemTypes Type)
        {
            if (Find(UniqueID) != null) throw new ComException("Item - Already exists: " + UniqueID);
            var item = new Item(form, UniqueID, Type);
            items.Add(item);
            return item;
        }

        public void Remove(object Index)
        {
            lock (ClientCalls.Lock) items.Remove(Item(Index));
        }

        public IEnumerator GetEnumerator()
        {
            lock (ClientCalls.Lock) return items.ToList().GetEnumerator();
        }

        internal Item Find(string uid)
        {
            lock (ClientCalls.Lock) return items.FirstOrDefault(i => i.UniqueID == uid);
        }

        internal IEnumerable<Item> All
        {
            get { lock (ClientCalls.Lock) return items.ToList(); }
        }
    }

    /// <summary>An item of a form; Specific is the control of its type.</summary>
    public partial class Item : IItem
    {
        private readonly Form form;
        private readonly Dictionary<BoAutoManagedAttr, Dictionary<int, BoModeVisualBehavior>> autoManaged =
            new Dictionary<BoAutoManagedAttr, Dictionary<int, BoModeVisualBehavior>>();

        internal Item(Form form, string uid, BoFormItemTypes type)
        {
            this.form = form;
            UniqueID = uid;
            Type = type;
            specific = Controls.Create(this);
            Visible = true;
            Enabled = true;
            AffectsFormMode = true;
            Description = string.Empty;
            LinkTo = string.Empty;
            Width = 80;
            Height = 14;
        }

        internal Form Form => form;

        public string UniqueID { get; }
        public BoFormItemTypes Type { get; }
        public dynamic Specific => specific;
        private readonly object specific;
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int FromPane { get; set; }
        public int ToPane { get; set; }
        public string Description { get; set; }
        public string LinkTo { get; set; }
        public bool AffectsFormMode { get; set; }
        public bool DisplayDesc { get; set; }
        public bool RightJustified { get; set; }
        public int FontSize { get; set; }
        public int TextStyle { get; set; }
        public int ForeColor { get; set; }
        public int BackColor { get; set; }
        public int TabOrder { get; set; }

        /// <summary>Clicks the item (a folder is selected, a button pressed) with the events of a user click.</summary>
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular)
        {
            UserActions.Press(form, this, ClickType);
        }

        /// <summary>Sets whether the item is visible or editable in the form modes given as a bit set (see BoAutoFormMode).</summary>
        public void SetAutoManagedAttribute(BoAutoManagedAttr AttribID, int Modes, BoModeVisualBehavior Value)
        {
            if (!autoManaged.TryGetValue(AttribID, out var byMode))
                autoManaged[AttribID] = byMode = new Dictionary<int, BoModeVisualBehavior>();
            byMode[Modes] = Value;
            ApplyAutoManaged(form.Mode);
        }

        /// <summary>How the item behaves in the given modes: the last setting made for those modes.</summary>
        public BoModeVisualBehavior GetAutoManagedAttribute(BoAutoManagedAttr AttribID, BoAutoFormMode Mode)
        {
            if (!autoManaged.TryGetValue(AttribID, out var byMode)) return BoModeVisualBehavior.mvb_Default;
            var hit = byMode.LastOrDefault(r => (r.Key & (int)Mode) != 0);
            return hit.Key == 0 ? BoModeVisualBehavior.mvb_Default : hit.Value;
        }

        /// <summary>Applies the auto-managed attributes for a form mode (called when the mode changes).</summary>
        internal void ApplyAutoManaged(BoFormMode mode)
        {
            int bit = ModeBit(mode);
            foreach (var attr in autoManaged)
                foreach (var rule in attr.Value)
                {
                    if ((rule.Key & bit) == 0 || rule.Value == BoModeVisualBehavior.mvb_Default) continue;
                    bool on = rule.Value == BoModeVisualBehavior.mvb_True;
                    if (attr.Key == BoAutoManagedAttr.ama_Editable) Enabled = on;
                    else Visible = on;
                }
        }

        private static int ModeBit(BoFormMode mode)
        {
            switch (mode)
            {
                case BoFormMode.fm_OK_MODE: return (int)BoAutoFormMode.afm_Ok;
                case BoFormMode.fm_UPDATE_MODE: return (int)BoAutoFormMode.afm_Update;
                case BoFormMode.fm_ADD_MODE: return (int)BoAutoFormMode.afm_Add;
                case BoFormMode.fm_FIND_MODE: return (int)BoAutoFormMode.afm_Find;
                case BoFormMode.fm_VIEW_MODE: return (int)BoAutoFormMode.afm_View;
            }
            return 0;
        }

        /// <summary>Whether the item shows on the form's current pane (0 = every pane).</summary>
        internal bool OnPane(int pane)
        {
            return (FromPane == 0 && ToPane == 0) || (pane >= FromPane && pane <= ToPane);
        }
    }

    public partial interface IItem
    {
        string UniqueID { get; }
        BoFormItemTypes Type { get; }
        dynamic Specific { get; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
        void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular);
    }
}

// Stand-in for the ERP client's UI API (SAPbouiCOM): the interface of a form's items.
namespace SAPbouiCOM
{
    public partial interface IItems
    {
        int Count { get; }
        Item Item(object name);
    }

    public partial class Items : IItems
    {
    }
}
