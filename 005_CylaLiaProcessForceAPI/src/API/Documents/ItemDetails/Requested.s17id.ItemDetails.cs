using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    // The lines the item details screen's choose-from-list picks fill (ItemDetailsEventHandler.10):
    // classifications (DORBEFEN_IDT3), groups (IDT5), phrases (IDT6) and texts (IDT7), each by its
    // code field as 001's tables name it, and the remarks of a property line (IDT4), which a picked
    // property's description fills.
    public partial interface IItemDetails
    {
        IItemDetailsClassifications Classifications { get; }
        IItemDetailsGroups Groups { get; }
        IItemDetailsPhrases Phrases { get; }
        IItemDetailsTexts Texts { get; }
    }

    public partial interface IItemDetailsProperties
    {
        string U_Remarks { get; set; }
    }

    public interface IItemDetailsClassifications : IUDOChildBean, IEnumerable<IItemDetailsClassifications>
    {
        string U_ClsCode { get; set; }
    }

    public interface IItemDetailsGroups : IUDOChildBean, IEnumerable<IItemDetailsGroups>
    {
        string U_GrpCode { get; set; }
    }

    public interface IItemDetailsPhrases : IUDOChildBean, IEnumerable<IItemDetailsPhrases>
    {
        string U_PhCode { get; set; }
    }

    public interface IItemDetailsTexts : IUDOChildBean, IEnumerable<IItemDetailsTexts>
    {
        string U_TxtCode { get; set; }
    }

    public partial class ItemDetails
    {
        private ItemDetailsClassifications classifications;
        private ItemDetailsGroups groups;
        private ItemDetailsPhrases phrases;
        private ItemDetailsTexts texts;

        public IItemDetailsClassifications Classifications { get { return classifications; } }
        public IItemDetailsGroups Groups { get { return groups; } }
        public IItemDetailsPhrases Phrases { get { return phrases; } }
        public IItemDetailsTexts Texts { get { return texts; } }

        private void RegisterCodeLines()
        {
            classifications = RegisterChild(new ItemDetailsClassifications(this));
            groups = RegisterChild(new ItemDetailsGroups(this));
            phrases = RegisterChild(new ItemDetailsPhrases(this));
            texts = RegisterChild(new ItemDetailsTexts(this));
        }
    }

    public partial class ItemDetailsProperties
    {
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemDetailsClassifications : ChildBeans<IItemDetailsClassifications>, IItemDetailsClassifications
    {
        public ItemDetailsClassifications(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT3"; }
        }

        public string U_ClsCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemDetailsGroups : ChildBeans<IItemDetailsGroups>, IItemDetailsGroups
    {
        public ItemDetailsGroups(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT5"; }
        }

        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemDetailsPhrases : ChildBeans<IItemDetailsPhrases>, IItemDetailsPhrases
    {
        public ItemDetailsPhrases(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT6"; }
        }

        public string U_PhCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemDetailsTexts : ChildBeans<IItemDetailsTexts>, IItemDetailsTexts
    {
        public ItemDetailsTexts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT7"; }
        }

        public string U_TxtCode { get { return Get<string>(); } set { Set(value); } }
    }
}
