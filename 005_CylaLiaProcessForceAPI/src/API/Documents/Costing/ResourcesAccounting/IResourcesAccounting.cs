using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting
{
    /// <summary>Resources accounting (UDO DORBEFEN_ORAC, header DORBEFEN_ORAC).</summary>
    public interface IResourcesAccounting : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        IResourcesAccountingAccounts Accounts { get; }
    }

    /// <summary>Accounts lines (table DORBEFEN_RAC1); as a collection, the current line.</summary>
    public interface IResourcesAccountingAccounts : IUDOChildBean, IEnumerable<IResourcesAccountingAccounts>
    {
    }
}
