namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    /// <summary>The material shortages of the planned orders (the shortage report).</summary>
    public partial class ShortageManager
    {
    }
}
