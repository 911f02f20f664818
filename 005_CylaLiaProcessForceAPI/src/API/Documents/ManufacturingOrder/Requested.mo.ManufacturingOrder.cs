namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>The order this one was made for (a suborder's parent); 0 when none.</summary>
        int U_ParentMorDocEntry { get; set; }
    }

    public partial class ManufacturingOrder
    {
        public int U_ParentMorDocEntry { get { return Get<int>(); } set { Set(value); } }
    }
}
