using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations
{
    /// <summary>
    /// Business partners related to a record (the lines tables the database part builds on its
    /// business partner relations table: CardCode, FromDate, ToDate); as a collection, the current line.
    /// </summary>
    public interface IBusinessPartnerRelations : IUDOChildBean, IEnumerable<IBusinessPartnerRelations>
    {
        int U_LineNum { get; set; }
        string U_CardCode { get; set; }
        DateTime U_FromDate { get; set; }
        DateTime U_ToDate { get; set; }
    }
}
