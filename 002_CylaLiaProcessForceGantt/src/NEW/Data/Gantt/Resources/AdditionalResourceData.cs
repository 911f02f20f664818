using System;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources
{
    /// <summary>An additional (planning information) column of a resource: its line id and name.</summary>
    [Serializable]
    public class AdditionalResourceData
    {
        public AdditionalResourceData()
        {
        }

        public AdditionalResourceData(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public int ID { get; set; }

        public string Name { get; set; }
    }
}
