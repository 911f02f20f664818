/*
 * Adds the findings lines to the template checkpoint. The interface gains a get-only Findings
 * property. The class keeps the collection in a private field that is assigned when the checkpoint
 * is constructed. Findings is a child line collection over table DORBEFEN_TCH1, whose object
 * stands both for the set of lines and for the current line.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint
{
    public partial interface ITemplateCheckpoint
    {
        /// <summary>The checkpoint's findings lines (DORBEFEN_TCH1, the matrix of the same name on its form).</summary>
        IFindings Findings { get; }
    }

    /// <summary>A findings line of a template checkpoint: the inspection finding and the user's selection of it.</summary>
    public interface IFindings : IUDOChildBean, IEnumerable<IFindings>
    {
        string U_FindCode { get; set; }
        string U_Description { get; set; }
        string U_MIClass { get; set; }
        string U_MICategory { get; set; }
        /// <summary>
        /// Yes/no flag typed as YesNoType, like U_Select.
        /// </summary>
        YesNoType U_General { get; set; }
        /// <summary>
        /// Unlike the header's enum-typed order status, U_MOStatus and U_MOPriority here are plain
        /// strings.
        /// </summary>
        string U_TemplateMO { get; set; }
        string U_MOStatus { get; set; }
        string U_MOPriority { get; set; }
        string U_Memo { get; set; }
        /// <summary>
        /// A per-line yes/no selection stored with the finding.
        /// </summary>
        YesNoType U_Select { get; set; }
    }

    public partial class TemplateCheckpoint
    {
        /// <summary>
        /// Not readonly, but assigned only in the TemplateCheckpoint constructor.
        /// </summary>
        private Findings findings;

        /// <summary>
        /// Returns the one registered instance, so the current line is shared by every caller.
        /// </summary>
        public IFindings Findings
        {
            get { return findings; }
        }
    }

    /// <summary>
    /// A line collection bound to its master bean; the constructor passes it straight to
    /// ChildBeans.
    /// </summary>
    public class Findings : ChildBeans<IFindings>, IFindings
    {
        public Findings(UDOBean masterBean) : base(masterBean)
        {
        }

        /// <summary>
        /// Line table of the findings, separate from header table DORBEFEN_OTCH.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_TCH1"; }
        }

        public string U_FindCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_MIClass { get { return Get<string>(); } set { Set(value); } }
        public string U_MICategory { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_General { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_TemplateMO { get { return Get<string>(); } set { Set(value); } }
        public string U_MOStatus { get { return Get<string>(); } set { Set(value); } }
        public string U_MOPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_Memo { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_Select { get { return Get<YesNoType>(); } set { Set(value); } }
    }
}
