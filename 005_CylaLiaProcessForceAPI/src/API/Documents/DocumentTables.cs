namespace CylaLia.ProcessForce.API.Documents
{
    /// <summary>The tables of the add-on's documents (files import it statically).</summary>
    public static partial class DocumentTables
    {
    }
}
