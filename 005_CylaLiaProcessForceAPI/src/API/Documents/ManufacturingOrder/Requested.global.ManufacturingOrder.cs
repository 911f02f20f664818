namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>The document number of the order this one was made for (U_ParentMorDocNum); 0 when none.</summary>
        int U_ParentMorDocNum { get; set; }
    }

    public partial class ManufacturingOrder
    {
        public int U_ParentMorDocNum { get { return Get<int>(); } set { Set(value); } }
    }
}
