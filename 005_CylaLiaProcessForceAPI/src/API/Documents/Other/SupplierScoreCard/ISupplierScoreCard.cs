using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard
{
    /// <summary>Supplier score card (UDO DORBEFEN_OSSC, header DORBEFEN_OSSC).</summary>
    public interface ISupplierScoreCard : IUDOBean, UIUDOBean
    {
        string U_BpCode { get; set; }
        /// <summary>The business partner's name, as the screen's partner list gives it (not stored).</summary>
        string DS_BpName { get; set; }
        int U_NoOfDaysEarly { get; set; }
        int U_NoOfDaysLate { get; set; }
        int U_QuantityOver { get; set; }
        int U_QuantityUnder { get; set; }
        ISupplierScoreCardAttachments Attachments { get; }
    }

    /// <summary>Attachments lines (table DORBEFEN_SSC1); as a collection, the current line.</summary>
    public interface ISupplierScoreCardAttachments : IUDOChildBean, IEnumerable<ISupplierScoreCardAttachments>
    {
        string U_FullPath { get; set; }
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime U_AttDate { get; set; }
    }
}
