// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [AutocompleteExcluded] marks the generated constant holders of a form (Controls, DataSources)
// as hidden from code completion; it does nothing at run time.
using System;

namespace CylaLia.Core.UI.MetaData
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class AutocompleteExcludedAttribute : Attribute
    {
    }
}
