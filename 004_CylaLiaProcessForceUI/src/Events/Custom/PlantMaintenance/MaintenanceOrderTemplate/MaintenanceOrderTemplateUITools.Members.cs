using System;
using System.Linq;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    partial class MaintenanceOrderTemplateUITools
    {
        /// <summary>The template form's data tables, by their UIDs.</summary>
        internal enum eDataTables
        {
            Checklist,
        }

        /// <summary>The template form's user data sources, by their UIDs.</summary>
        internal enum eUserDataSources
        {
            TskSelRow,
        }

        /// <summary>
        /// The current line's number (its LineId, the U_LineNum the template's lines give). A line not numbered yet (a new
        /// line, or one of a template not yet added) takes the next one of its table now, which the save keeps, so the
        /// lines tied to it keep pointing to it.
        /// </summary>
        internal static int LineNumber(IUDOChildBean lines)
        {
            Func<ChildBeans, int> number = line => int.TryParse(Convert.ToString(line.FieldDictionary["LineId"].Value), out int n) ? n : 0;
            var table = (ChildBeans)lines;
            if (number(table) == 0)
                table.FieldDictionary["LineId"].Value = table.Childs.Select(number).DefaultIfEmpty(0).Max() + 1;
            return number(table);
        }

        /// <summary>
        /// Makes the table's entry line for a grid's empty row current: its last line when that is empty, else a new
        /// one; numbered, so what is typed into the row is written back to it and no filled line is taken over.
        /// </summary>
        internal static void SetEntryLine(IUDOChildBean lines)
        {
            if (lines.Count == 0 || ((ChildBeans)lines).Childs[lines.Count - 1].IsRowFilled())
                lines.Add();
            else
                lines.SetCurrentLine(lines.Count - 1);
            LineNumber(lines);
        }
    }
}
