/*
 * Declares the contract of a resources accounting record: a header with Code and Name and one
 * child collection of account lines. Each line holds six account codes for each of the queue,
 * setup, run and stock times, plus three further account fields, all as strings.
 */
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
        /// <summary>
        /// U_Title is not one of the account fields that ResourcesAccounting moves to and from its
        /// grid. The 27 fields that follow are, by name and in this order, so adding, renaming or
        /// reordering them needs the same change in its AccountFields array.
        /// </summary>
        string U_Title { get; set; }
        string U_QueueTA { get; set; }
        string U_QueueTFOA { get; set; }
        string U_QueueTVOA { get; set; }
        string U_QueueTVA { get; set; }
        string U_QueueTFOVA { get; set; }
        string U_QueueTVOVA { get; set; }
        string U_SetupTA { get; set; }
        string U_SetupTFOA { get; set; }
        string U_SetupTVOA { get; set; }
        string U_SetupTVA { get; set; }
        string U_SetupTFOVA { get; set; }
        string U_SetupTVOVA { get; set; }
        string U_RunTA { get; set; }
        string U_RunTFOA { get; set; }
        string U_RunTVOA { get; set; }
        string U_RunTVA { get; set; }
        string U_RunTFOVA { get; set; }
        string U_RunTVOVA { get; set; }
        string U_StockTA { get; set; }
        string U_StockTFOA { get; set; }
        string U_StockTVOA { get; set; }
        string U_StockTVA { get; set; }
        string U_StockTFOVA { get; set; }
        string U_StockTVOVA { get; set; }
        string U_WIP { get; set; }
        string U_WipOffPlAc { get; set; }
        string U_ResOffPlAc { get; set; }
    }
}
