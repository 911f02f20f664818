// Namespaces of the product's API that the first commit's files import but call nothing in (as far
// as the parts' built files go); each holds one internal marker so that its `using` compiles.
// No public member is declared here.
namespace CylaLia.ProcessForce.API.AddOnInfo { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Core.Exceptions { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Database { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Exceptions { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Menus { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Menus.Forms.Processes { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Menus.Items { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Models.BaseUIObjects { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Queries.SystemQueries { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Resource { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Resources.Goods { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Tables { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Tables.TimeRecordingTempEntry { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.UserObjects { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Utils { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.Models { internal static class NamespaceMarker { } }
