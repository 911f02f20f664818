using System;

namespace CylaLia.ProcessForce.API.Scheduling.Gantt
{
    /// <summary>
    /// An additional (planning information) value of an allocation: its name, the field it is read
    /// from ("@Dyn.#..." for values the chart fills in itself) and its value.
    /// </summary>
    [Serializable]
    public class AdditionalTaskDataElem
    {
        public string Name { get; set; }

        public string Field { get; set; }

        public string Value { get; set; }

        /// <summary>Whether the chart lets the user edit the value.</summary>
        public EditingMode IsEditable { get; set; }
    }

    /// <summary>How an additional value may be edited on the chart.</summary>
    public enum EditingMode
    {
        None,
        Editable,
    }
}
