namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>A user-defined field of a UDO row: its name (U_...) and value.</summary>
    public partial interface IUDFItem
    {
        string Name { get; }

        dynamic Value { get; set; }
    }

    public partial class FieldInformation : IUDFItem
    {
        /// <summary>The field's database name.</summary>
        public string Name
        {
            get { return DatabasePropertyName; }
        }
    }
}
