using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Inventory.Substitute
{
    public partial interface ISubstituteRevision
    {
        /// <summary>The substitute item's name as the screen shows it next to its code (not stored).</summary>
        string SItemName { get; set; }
    }

    public partial class SubstituteRevision
    {
        // Kept per line (by the line's fields), beside the stored fields.
        private static readonly ConditionalWeakTable<FieldDictionary, StrongBox<string>> itemNames = new ConditionalWeakTable<FieldDictionary, StrongBox<string>>();

        public string SItemName
        {
            get
            {
                StrongBox<string> name;
                return itemNames.TryGetValue(FieldDictionary, out name) ? name.Value : string.Empty;
            }
            set
            {
                itemNames.GetOrCreateValue(FieldDictionary).Value = value;
            }
        }
    }
}
