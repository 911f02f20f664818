namespace CylaLia.ProcessForce.API.Tools.MRP.Obj
{
    /// <summary>A document line related to a planned task (the Gantt lists them; it reads no member).</summary>
    public interface IDocLine
    {
    }
}
