using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    /// <summary>
    /// The scrap lines of a manufacturing order (DORBEFEN_MOR4), which ManufacturingOrderTable lists among its
    /// child tables and no file of the first commit declares. The add-on reads them as the same component line
    /// as the co-products (ItemCode, Type, Origin, BaseLine, Remarks, Yield, CostTotal ...), so the table has
    /// the co-products' fields.
    /// </summary>
    [TableInstall]
    public class ManufacturingOrderScrapTable : ManufacturingOrderCoproductsTable
    {
        public ManufacturingOrderScrapTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable table = new UDOTable(base.CreateUDOTable().UDOFields, "DORBEFEN_MOR4", "MOR Scrap", BoUTBTableType.bott_DocumentLines);
            table.RegisteredUDOName = "DORBEFEN_MOR4";
            table.RegisteredUDOCode = "DORBEFEN_MOR4";
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = "DORBEFEN_AMOR4";
            return table;
        }
    }
}
