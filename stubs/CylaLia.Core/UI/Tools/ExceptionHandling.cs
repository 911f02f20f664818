// Replacement of the maker's framework (CylaLia.Core): the class the pick order helper imports with
// `using static`; the helper calls none of its members, so it declares none.

namespace CylaLia.Core.UI.Tools
{
    public static partial class ExceptionHandling
    {
    }
}
