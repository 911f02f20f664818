using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    public partial interface IItemDetails : IDisposable
    {
        /// <summary>The item's attachments (table DORBEFEN_IDT2).</summary>
        IItemDetailsAttachments Attachments { get; }

        /// <summary>The item's properties (table DORBEFEN_IDT4).</summary>
        IItemDetailsProperties Properties { get; }

        /// <summary>The item's countries of origin (table DORBEFEN_IDT12).</summary>
        IItemDetailsOrigins Origins { get; }

        /// <summary>Business partners related to the item's properties (table DORBEFEN_IDT11).</summary>
        BusinessPartnerRelations.IBusinessPartnerRelationsThridLevel BusinessPartnerRelations { get; }
    }

    /// <summary>An attachment of the item; as a collection, the current line.</summary>
    public interface IItemDetailsAttachments : IUDOChildBean, IEnumerable<IItemDetailsAttachments>
    {
        string U_FullPath { get; set; }
        string U_AttPath { get; set; }
    }

    /// <summary>A property of the item; as a collection, the current line.</summary>
    public partial interface IItemDetailsProperties : IUDOChildBean, IEnumerable<IItemDetailsProperties>
    {
        string U_PrpCode { get; set; }
        string U_WordCode { get; set; }
        /// <summary>The line's number, which its partner relations (DORBEFEN_IDT11) take as base line.</summary>
        new int U_LineNum { get; set; }
    }

    /// <summary>A country of origin of the item; as a collection, the current line.</summary>
    public interface IItemDetailsOrigins : IUDOChildBean, IEnumerable<IItemDetailsOrigins>
    {
        string U_CountryCode { get; set; }
    }

    public partial class ItemDetails
    {
        private ItemDetailsAttachments attachments;
        private ItemDetailsProperties properties;
        private ItemDetailsOrigins origins;
        private ItemDetailsBusinessPartnerRelations businessPartnerRelations;

        public BusinessPartnerRelations.IBusinessPartnerRelationsThridLevel BusinessPartnerRelations
        {
            get { return businessPartnerRelations; }
        }

        public IItemDetailsAttachments Attachments
        {
            get { return attachments; }
        }

        public IItemDetailsProperties Properties
        {
            get { return properties; }
        }

        public IItemDetailsOrigins Origins
        {
            get { return origins; }
        }

        private void RegisterLines()
        {
            attachments = RegisterChild(new ItemDetailsAttachments(this));
            properties = RegisterChild(new ItemDetailsProperties(this));
            origins = RegisterChild(new ItemDetailsOrigins(this));
            businessPartnerRelations = RegisterChild(new ItemDetailsBusinessPartnerRelations(this));
            inventoryLines = RegisterChild(new ItemDetailsInventoryLines(this), "invWhsMtx");
            RegisterCodeLines();
        }

        /// <summary>The object holds no resources of its own: the rows live in the general service's data.</summary>
        public void Dispose()
        {
        }
    }

    public class ItemDetailsAttachments : ChildBeans<IItemDetailsAttachments>, IItemDetailsAttachments
    {
        public ItemDetailsAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT2"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_AttPath { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class ItemDetailsProperties : ChildBeans<IItemDetailsProperties>, IItemDetailsProperties
    {
        public ItemDetailsProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT4"; }
        }

        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
    }

    public partial class ItemDetailsOrigins : ChildBeans<IItemDetailsOrigins>, IItemDetailsOrigins
    {
        public ItemDetailsOrigins(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT12"; }
        }

        public string U_CountryCode { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Adds to the item details on the form the countries of origin of the item whose code the
        /// form's copy-from field (user data source CpyFDs) holds, each country once.
        /// </summary>
        public static void CopyFrom(Form form, string token)
        {
            string sourceItemCode = form.DataSources.UserDataSources.Item("CpyFDs").ValueEx.Trim();
            if (string.IsNullOrEmpty(sourceItemCode))
            {
                return;
            }
            var source = new ItemDetails(token);
            if (!source.GetByItemCode(sourceItemCode))
            {
                return;
            }
            var target = new ItemDetails(token);
            target.LoadFromForm(form);
            var present = new HashSet<string>(target.Origins.Where(p => ((ChildBeans)p).IsRowFilled()).Select(p => p.U_CountryCode));
            foreach (var origin in source.Origins.Where(p => ((ChildBeans)p).IsRowFilled()))
            {
                if (present.Add(origin.U_CountryCode))
                {
                    target.Origins.Add();
                    target.Origins.U_CountryCode = origin.U_CountryCode;
                }
            }
            target.LoadToForm(form);
            MarkChanged(form);
        }

        /// <summary>Removes every country of origin from the item details on the form.</summary>
        public static void ClearOrigins(Form form)
        {
            var target = new ItemDetails(string.Empty);
            target.LoadFromForm(form);
            while (target.Origins.Count > 0)
            {
                target.Origins.DelRowAtPos(0);
            }
            target.LoadToForm(form);
            MarkChanged(form);
        }

        private static void MarkChanged(Form form)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
    }

    /// <summary>Business partners related to the item's property lines (table DORBEFEN_IDT11, by the
    /// property line's U_LineNum).</summary>
    public class ItemDetailsBusinessPartnerRelations : BusinessPartnerRelations.BusinessPartnerRelationsLines, BusinessPartnerRelations.IBusinessPartnerRelationsThridLevel
    {
        public ItemDetailsBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT11"; }
        }

        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }
}
