using CylaLia.ProcessForce.API.Documents.Resource;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    internal partial class ResourceDataEventHandler
    {
        /// <summary>The resource a Before phase reads from the form, for its After phase.</summary>
        IResource tempResourceUdo;
    }
}
