using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class ChildBeans
    {
        private Dictionary<string, string> lineValues;

        /// <summary>A value of the current line that is not stored (a DS_ property), by the property's name; empty when not set.</summary>
        protected string GetLineValue([CallerMemberName] string property = null)
        {
            int line = CurrentPos;
            string value;
            return line >= 0 && line < Count && Childs[line].lineValues != null && Childs[line].lineValues.TryGetValue(property, out value) ? value : string.Empty;
        }

        /// <summary>Sets a value of the current line that is not stored (a DS_ property).</summary>
        protected void SetLineValue(string value, [CallerMemberName] string property = null)
        {
            int line = CurrentPos;
            if (line >= 0 && line < Count)
            {
                ChildBeans row = Childs[line];
                if (row.lineValues == null)
                    row.lineValues = new Dictionary<string, string>();
                row.lineValues[property] = value ?? string.Empty;
            }
        }
    }
}
