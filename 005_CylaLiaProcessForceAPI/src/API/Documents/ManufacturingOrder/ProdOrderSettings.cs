using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>The production order settings: the manufacturing order series configuration (each order series' production order series).</summary>
    public interface IProdOrderSettings : IUDOBean
    {
    }

    [UDOObject(ObjectTypes.ProdOrderSettings)]
    public class ProdOrderSettings : UDOBean, IProdOrderSettings
    {
        public ProdOrderSettings(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_SrsConf"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMSC"; }
        }
    }
}
