/*
 * Plain serializable pair of a base operation line and a relation line, with no logic of its own.
 */
using System;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData
{
    [Serializable]
    public class ManufacturingOrderResourceRelations
    {
        public int BaseOperationLine { get; set; }
        public int RelationLine { get; set; }
        
    }
}
