/*
 * Holds the inputs for one inventory transfer selection: the warehouse lines, a quality control
 * test object and its form id, a default item warehouse and the form title.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;

namespace CylaLia.ProcessForce.Tools.InventoryTransferSelectors
{
    internal partial class InventoryTransferData
    {
        public List<WarehouseLine> WarehouseLines { get; set; }
        public IQualityControlTest2 QualityControlTest2Udo { get; set; }
        public String QualityControlTestFormId { get; set; }
        public string DefaultItemWarehouse { get; set; }
        public string FormTitle { get; set; }

        public InventoryTransferData()
        {
           
        }
    }
}
