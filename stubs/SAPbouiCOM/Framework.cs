// Stand-in for the ERP client's UI API (SAPbouiCOM): the namespaces of the client's add-on framework that the
// add-on's files name in their using directives.
namespace SAPbouiCOM.Framework
{
    /// <summary>The application the add-on runs in (SBO_Application is the attached client).</summary>
    public static partial class Application
    {
        public static SAPbouiCOM.Application SBO_Application => SAPbouiCOM.Client.App;
    }
}

namespace SAPbouiCOM.Framework.Forms
{
    internal static class Namespace
    {
    }
}

namespace SAPbouiCOM.Extensions
{
    internal static class Namespace
    {
    }
}

namespace SAPbouiCOM.FormEventHandling
{
    internal static class Namespace
    {
    }
}
