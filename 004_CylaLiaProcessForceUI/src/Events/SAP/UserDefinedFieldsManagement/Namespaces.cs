// A namespace of the maker's framework that the handler of the client's user-defined fields screen
// imports but calls nothing in: an internal marker, so that its `using` compiles. Declared in this
// assembly, not in the framework's, where `Application` must stay the client's type.
namespace CylaLia.Core.Application { internal static class NamespaceMarker { } }
