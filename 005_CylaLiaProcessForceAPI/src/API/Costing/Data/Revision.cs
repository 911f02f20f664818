namespace CylaLia.ProcessForce.API.Costing.Data
{
    /// <summary>A revision of an item (its item details revision line) and whether it is the item's default one.</summary>
    public class Revision
    {
        public Revision(string code, bool isDefault)
        {
            Code = code;
            IsDefault = isDefault;
        }

        public string Code { get; }

        public bool IsDefault { get; }
    }
}
