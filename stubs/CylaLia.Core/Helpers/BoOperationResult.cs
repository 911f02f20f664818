// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// result a business object's GetByKey, Add and Update return (0 on success), as the order
// recommendation validator compares it.
namespace CylaLia.Core.Helpers
{
    public enum BoOperationResult
    {
        Success = 0
    }
}
