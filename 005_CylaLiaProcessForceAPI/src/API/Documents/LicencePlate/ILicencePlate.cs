using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.LicencePlate
{
    /// <summary>Licence plate (UDO DORBEFEN_LicPlate, header DORBEFEN_OLPL).</summary>
    public interface ILicencePlate : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_LplCode { get; set; }
        string U_Name { get; set; }
        string U_Status { get; set; }
        string U_WhsCode { get; set; }
        string U_Remarks { get; set; }
        ILicencePlateItems Items { get; }
        ILicencePlateBatchNumbers BatchNumbers { get; }
        ILicencePlateSerialNumbers SerialNumbers { get; }

        /// <summary>Records the plate's items as moved into (true) or out of (false) the warehouse.</summary>
        void ChangeWarehouseCode(string whsCode, bool into);
    }

    /// <summary>Items lines (table DORBEFEN_LPL1); as a collection, the current line.</summary>
    public interface ILicencePlateItems : IUDOChildBean, IEnumerable<ILicencePlateItems>
    {
        string U_ItemCode { get; set; }
        double U_Qty { get; set; }
        string U_LplCode { get; set; }
        int U_LplItmsCode { get; set; }
        string U_MngType { get; set; }
        double U_QtySel { get; set; }
        double U_QtyLeft { get; set; }
    }

    /// <summary>BatchNumbers lines (table DORBEFEN_LPL2); as a collection, the current line.</summary>
    public interface ILicencePlateBatchNumbers : IUDOChildBean, IEnumerable<ILicencePlateBatchNumbers>
    {
        string U_LplCode { get; set; }
        int U_LplItmsCode { get; set; }
        int U_LplBatchNumCode { get; set; }
        string U_BnDistNumber { get; set; }
        double U_Qty { get; set; }
    }

    /// <summary>SerialNumbers lines (table DORBEFEN_LPL3); as a collection, the current line.</summary>
    public interface ILicencePlateSerialNumbers : IUDOChildBean, IEnumerable<ILicencePlateSerialNumbers>
    {
        string U_LplCode { get; set; }
        int U_LplItmsCode { get; set; }
        int U_LplSerialNumCode { get; set; }
        int U_SnSysNumber { get; set; }
        string U_SnDistNumber { get; set; }
        string U_SnLotNumber { get; set; }
    }
}
