/*
 * Maps substitute items onto a user-defined object with a header (DORBEFEN_OSIT) and two line
 * tables, one for revisions and one for BOM configurations. The constructor registers both line
 * collections with the header bean, so they are handled with its own data. Each collection object
 * also stands for its current line, so its properties act on whichever line is selected. A second
 * partial part adds a name that lives only in memory.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Inventory.Substitute
{
    [UDOObject(ObjectTypes.Substitute, ObjectTypes.dOSIT)]
    public class Substitute : UDOBean, ISubstitute
    {
        /// <summary>
        /// These are set once in the constructor. Revisions and BomConfigurations return these same
        /// instances, so a line selected through one reference is the current line for every
        /// caller.
        /// </summary>
        private readonly SubstituteRevision revisions;
        private readonly SubstituteBomConfiguration bomConfigurations;

        public Substitute(string token) : base(token)
        {
            // Revisions are registered before BOM configurations, and each child is built with
            // this header as its master bean.
            revisions = RegisterChild(new SubstituteRevision(this), "Revisions");
            bomConfigurations = RegisterChild(new SubstituteBomConfiguration(this), "BomConfigurations");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Substitutes"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OSIT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public ISubstituteRevision Revisions
        {
            get { return revisions; }
        }

        public ISubstituteBomConfiguration BomConfigurations
        {
            get { return bomConfigurations; }
        }
    }

    public partial class SubstituteRevision : ChildBeans<ISubstituteRevision>, ISubstituteRevision
    {
        // Not a column of its own: the line number is the line's LineId (kept out of the field list); a line not
        // saved yet takes the next one, so the configuration lines added with it point to it.
        int ISubstituteRevision.U_LineNum { get { return NumberedLineId(); } }

        /// <summary>
        /// The master bean is the owning Substitute, and the line collection reaches the header and
        /// its token through it.
        /// </summary>
        public SubstituteRevision(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_SIT1"; }
        }

        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_SItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_SRevision { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_IsDefault { get { return Get<YesNoType>(); } set { Set(value); } }
        /// <summary>
        /// Get and Set take no field name, so each property's name has to match its column in
        /// DORBEFEN_SIT1.
        /// </summary>
        public DateTime U_ValidFrom { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ValidTo { get { return Get<DateTime>(); } set { Set(value); } }
        public double U_Ratio { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// These lines belong to the same Substitute header as the revision lines but are kept in their
    /// own table, DORBEFEN_SIT2.
    /// </summary>
    public class SubstituteBomConfiguration : ChildBeans<ISubstituteBomConfiguration>, ISubstituteBomConfiguration
    {
        public SubstituteBomConfiguration(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_SIT2"; }
        }

        /// <summary>
        /// U_ParentLineNo is a string field, whereas a revision's U_LineNum is an int, so comparing
        /// the two needs a conversion.
        /// </summary>
        public string U_ParentLineNo { get { return Get<string>(); } set { Set(value); } }
        public string U_ParentRevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BomCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BomRevCode { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_DisableSubs { get { return Get<YesNoType>(); } set { Set(value); } }
        public DateTime U_ValidFrom { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ValidTo { get { return Get<DateTime>(); } set { Set(value); } }
        public double U_Ratio { get { return Get<double>(); } set { Set(value); } }
        public string U_BomRemarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Inventory.Substitute
{
    public partial interface ISubstituteRevision
    {
        /// <summary>The substitute item's name as the screen shows it next to its code (not stored).</summary>
        string SItemName { get; set; }
    }

    public partial class SubstituteRevision
    {
        // Not stored, and nothing reads it back: the screen sets it beside the line's item code.
        public string SItemName { get; set; }
    }
}
