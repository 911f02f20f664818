// Replacement of the maker's framework (CylaLia.Core): a namespace that 001's reason tables import
// under an alias but call nothing in (an internal marker, so that the alias compiles).
namespace CylaLia.Core.DI.Database.SystemObjects.UserDefinedField.Constants { internal static class NamespaceMarker { } }
