using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class ChildBeans
    {
        /// <summary>The current line as a bean of its own (a line is its own current line); null on an empty table.</summary>
        public ChildBeans CurrentChild
        {
            get { return IsRow ? this : (current >= 0 && current < rows.Count ? rows[current] : null); }
        }

        /// <summary>Fields each line shows besides its table's columns (text, not saved).</summary>
        protected virtual IEnumerable<string> DisplayFields
        {
            get { return new string[0]; }
        }

        /// <summary>Shows what the table's lines show besides its columns in the form's cells that no column binds (after the lines are written to the form).</summary>
        protected internal virtual void ShowNames(SAPbouiCOM.Form form)
        {
        }
    }
}
