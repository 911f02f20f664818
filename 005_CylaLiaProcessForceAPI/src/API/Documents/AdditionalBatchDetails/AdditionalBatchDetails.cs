using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails
{
    [UDOObject(ObjectTypes.AdditionalBatchDetails, ObjectTypes.AdditionalBatchDetail, ObjectTypes.AdtBtchDetails, ObjectTypes.BatchAdditionalDetails, ObjectTypes.Pf_AdditionalBatchDetails)]
    public partial class AdditionalBatchDetails : UDOBean, IAdditionalBatchDetails
    {

        private readonly AdditionalBatchDetailsProperties properties;
        private readonly AdditionalBatchDetailsAttachments attachments;

        public AdditionalBatchDetails(string token) : base(token)
        {
            properties = RegisterChild(new AdditionalBatchDetailsProperties(this));
            attachments = RegisterChild(new AdditionalBatchDetailsAttachments(this));
        }

        public IAdditionalBatchDetailsProperties Properties { get { return properties; } }
        public IAdditionalBatchDetailsAttachments Attachments { get { return attachments; } }

        public override string UDOCode
        {
            get { return "DORBEFEN_AdtBtch"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OABT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public int U_SysNumber { get { return Get<int>(); } set { Set(value); } }
        public string U_SupNumber { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_BaseType { get { return Get<string>(); } set { Set(value); } }
        public string U_DistNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionDesc { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public string U_Notes { get { return Get<string>(); } set { Set(value); } }
        public string U_LotNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_BestBefDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Origin { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>The batch's property lines (table DORBEFEN_ABTPRP); the DS_ values are shown, not stored.</summary>
    public class AdditionalBatchDetailsProperties : ChildBeans<IAdditionalBatchDetailsProperties>, IAdditionalBatchDetailsProperties
    {
        public AdditionalBatchDetailsProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ABTPRP"; }
        }

        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ActualWordValue { get { return Get<string>(); } set { Set(value); } }
        public string DS_PrpName { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_PrpUoM { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_PrpAddDate { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_PrpUpdateDate { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_WordName { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_ActiveWordName { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    /// <summary>The batch's attachment lines (table DORBEFEN_ABT6).</summary>
    public class AdditionalBatchDetailsAttachments : ChildBeans<IAdditionalBatchDetailsAttachments>, IAdditionalBatchDetailsAttachments
    {
        public AdditionalBatchDetailsAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ABT6"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BPName { get { return Get<string>(); } set { Set(value); } }
    }
}
