namespace CylaLia.ProcessForce.API.Tools.MRP.Obj
{
    /// <summary>A document line related to a planned task or to an MRP entry: its document and warehouse.</summary>
    public interface IDocLine
    {
        IDocHeader Header { get; }
        string WhsCode { get; }
    }

    /// <summary>The document a line belongs to (type, number, entry and key as shown to the user).</summary>
    public interface IDocHeader
    {
        string DocType { get; }
        int DocNum { get; }
        int DocEntry { get; }
        string Key { get; }
    }
}
