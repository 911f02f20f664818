using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations
{
    /// <summary>
    /// Business partners related to a record (the lines tables the database part builds on its
    /// business partner relations table: CardCode, FromDate, ToDate); as a collection, the current
    /// line. Its lines are seen as third-level lines: a line of a table that hangs under no other
    /// line has no base line (0).
    /// </summary>
    public interface IBusinessPartnerRelations : IUDOChildBean, IEnumerable<IBusinessPartnerRelationsThridLevel>
    {
        int U_LineNum { get; set; }
        string U_CardCode { get; set; }
        DateTime U_FromDate { get; set; }
        DateTime U_ToDate { get; set; }
    }

    /// <summary>Business partners related to a line of a record's lines table (BaseLineNum: that line's U_LineNum).</summary>
    public interface IBusinessPartnerRelationsThridLevel : IBusinessPartnerRelations
    {
        int U_BaseLineNum { get; set; }
    }
}
