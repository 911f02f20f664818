namespace CylaLia.ProcessForce.API.Tools.MRP.Obj
{
    /// <summary>A document line of the material plan (demand or supply of an item).</summary>
    public interface IMRPEntity
    {
    }

    /// <summary>A step of the material path of an order.</summary>
    public interface IPathItem
    {
    }
}
