/*
 * Pairs a child and a parent integer; the parameterless constructor lets XmlSerializer create
 * instances before setting both properties.
 */
using System;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData
{
    [Serializable]
    public class Relation
    {
        public int child { get; set; }
        public int parent { get; set; }
        public Relation()
        {
        }

        public Relation(int child, int parent)
        {
            this.child = child;
            this.parent = parent;
        }
    }
}
