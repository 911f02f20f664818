namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    /// <summary>An item group offered in the shortage view's group list (code and name).</summary>
    public class ItemGroupElem
    {
        public int Code { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
