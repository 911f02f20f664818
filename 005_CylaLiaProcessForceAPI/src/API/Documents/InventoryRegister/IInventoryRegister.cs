using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.InventoryRegister
{
    /// <summary>Inventory register (UDO DORBEFEN_OIRG, header DORBEFEN_OIRG).</summary>
    public interface IInventoryRegister : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        InventoryRegisterStatus U_Status { get; set; }
        DateTime U_DocDate { get; set; }
        int U_TrgDocEnt { get; set; }
        int U_TrgDocTpe { get; set; }
        IInventoryRegisterLines Lines { get; }
    }

    /// <summary>Lines (table DORBEFEN_IRG1); as a collection, the current line.</summary>
    public interface IInventoryRegisterLines : IUDOChildBean, IEnumerable<IInventoryRegisterLines>
    {
        string U_ItemCode { get; set; }
        string U_Batch { get; set; }
        double U_Quantity { get; set; }
        string U_LplCode { get; set; }
        string U_WhsCode { get; set; }
    }

    /// <summary>The register's status (U_Status); a closed register is no longer edited.</summary>
    public enum InventoryRegisterStatus
    {
        [DatabaseValue("O")]
        Open,
        [DatabaseValue("C")]
        Closed
    }
}
