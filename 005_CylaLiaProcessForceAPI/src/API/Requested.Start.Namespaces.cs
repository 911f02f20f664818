// Namespaces of the product's API that the add-on's initializer (004 src/Startup) imports but calls
// nothing in; each holds one internal marker so that its `using` compiles (requested by the start).
namespace CylaLia.ProcessForce.API.Menus.Forms.Processes { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Menus.Items { internal static class NamespaceMarker { } }
