using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations
{
    /// <summary>Lines of a business partner relations table (the fields 001's BusinessPartnerRealtionsTable
    /// gives each of them); each line shows the partner's name (CardName).</summary>
    public abstract class BusinessPartnerRelationsLines : ChildBeans<IBusinessPartnerRelationsThridLevel>, IBusinessPartnerRelations
    {
        protected BusinessPartnerRelationsLines(UDOBean masterBean) : base(masterBean)
        {
        }

        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "CardName" }; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_CardCode { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_FromDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToDate { get { return Get<DateTime>(); } set { Set(value); } }
    }
}
