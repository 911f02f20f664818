// Stand-in for the ERP client's UI API (SAPbouiCOM): choose-from-lists of a form and their conditions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SAPbouiCOM
{
    public partial class ChooseFromListCollection : IEnumerable
    {
        private readonly Form form;
        private readonly List<ChooseFromList> lists = new List<ChooseFromList>();

        internal ChooseFromListCollection(Form form)
        {
            this.form = form;
        }

        public int Count => lists.Count;

        public ChooseFromList Add(ChooseFromListCreationParams CreationParams)
        {
            if (Find(CreationParams.UniqueID) != null)
                throw new ComException("ChooseFromList - Already exists: " + CreationParams.UniqueID);
            var cfl = new ChooseFromList(CreationParams.UniqueID, CreationParams.ObjectType, CreationParams.MultiSelection);
            lists.Add(cfl);
            return cfl;
        }

        public ChooseFromList Item(object Index)
        {
            if (Index is int i)
            {
                if (i < 0 || i >= lists.Count) throw new ComException("ChooseFromList - Invalid index: " + i);
                return lists[i];
            }
            var cfl = Find(Convert.ToString(Index));
            if (cfl == null) throw new ComException("ChooseFromList - Not found: " + Index + " (form " + form.TypeEx + ")");
            return cfl;
        }

        public IEnumerator GetEnumerator() => lists.ToList().GetEnumerator();

        internal ChooseFromList Find(string uid) => lists.FirstOrDefault(l => l.UniqueID == uid);
    }

    public partial class ChooseFromListCreationParams
    {
        public string UniqueID { get; set; }
        public string ObjectType { get; set; }
        public bool MultiSelection { get; set; }
    }

    /// <summary>A list of the records of a business object that the user chooses from; its conditions filter it.</summary>
    public partial class ChooseFromList
    {
        private Conditions conditions = new Conditions();

        internal ChooseFromList(string uid, string objectType, bool multiSelection)
        {
            UniqueID = uid;
            ObjectType = objectType;
            MultiSelection = multiSelection;
        }

        public string UniqueID { get; }
        public string ObjectType { get; set; }
        public bool MultiSelection { get; set; }

        /// <summary>A copy of the list's conditions.</summary>
        public Conditions GetConditions() => conditions.Copy();

        public void SetConditions(Conditions Conditions)
        {
            conditions = Conditions == null ? new Conditions() : Conditions.Copy();
        }

        internal Conditions CurrentConditions => conditions;
    }

    public partial interface IConditions
    {
        int Count { get; }
        Condition Add();
        Condition Item(object Index);
    }

    /// <summary>Conditions joined by their relationships and brackets, as the user builds them in the client.</summary>
    public partial class Conditions : IConditions, IEnumerable
    {
        private readonly List<Condition> items = new List<Condition>();

        public int Count => items.Count;

        public Condition Add()
        {
            var c = new Condition();
            items.Add(c);
            return c;
        }

        public Condition Item(object Index)
        {
            int i = Convert.ToInt32(Index);
            if (i < 0 || i >= items.Count) throw new ComException("Conditions - Invalid index: " + i);
            return items[i];
        }

        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();

        internal IReadOnlyList<Condition> All => items;

        internal Conditions Copy()
        {
            var copy = new Conditions();
            foreach (var c in items) copy.items.Add(c.Copy());
            return copy;
        }

        public string GetAsXML()
        {
            return new XElement("Conditions", items.Select(c => new XElement("Condition",
                new XElement("Alias", c.Alias), new XElement("Operation", (int)c.Operation),
                new XElement("CondVal", c.CondVal), new XElement("CondEndVal", c.CondEndVal),
                new XElement("Relationship", (int)c.Relationship), new XElement("BracketOpenNum", c.BracketOpenNum),
                new XElement("BracketCloseNum", c.BracketCloseNum), new XElement("ComparedAlias", c.ComparedAlias),
                new XElement("CompareFields", c.CompareFields ? 1 : 0)))).ToString(SaveOptions.DisableFormatting);
        }

        public void LoadFromXML(string XmlStr)
        {
            items.Clear();
            foreach (var x in XElement.Parse(XmlStr).Elements("Condition"))
            {
                var c = Add();
                c.Alias = (string)x.Element("Alias") ?? string.Empty;
                c.Operation = (BoConditionOperation)((int?)x.Element("Operation") ?? 0);
                c.CondVal = (string)x.Element("CondVal") ?? string.Empty;
                c.CondEndVal = (string)x.Element("CondEndVal") ?? string.Empty;
                c.Relationship = (BoConditionRelationship)((int?)x.Element("Relationship") ?? 0);
                c.BracketOpenNum = (int?)x.Element("BracketOpenNum") ?? 0;
                c.BracketCloseNum = (int?)x.Element("BracketCloseNum") ?? 0;
                c.ComparedAlias = (string)x.Element("ComparedAlias") ?? string.Empty;
                c.CompareFields = ((int?)x.Element("CompareFields") ?? 0) != 0;
            }
        }
    }

    public partial class Condition
    {
        public string Alias { get; set; } = string.Empty;
        public BoConditionOperation Operation { get; set; } = BoConditionOperation.co_EQUAL;
        public string CondVal { get; set; } = string.Empty;
        public string CondEndVal { get; set; } = string.Empty;
        public BoConditionRelationship Relationship { get; set; } = BoConditionRelationship.cr_NONE;
        public int BracketOpenNum { get; set; }
        public int BracketCloseNum { get; set; }
        public string ComparedAlias { get; set; } = string.Empty;
        public bool CompareFields { get; set; }

        internal Condition Copy() => (Condition)MemberwiseClone();
    }
}
