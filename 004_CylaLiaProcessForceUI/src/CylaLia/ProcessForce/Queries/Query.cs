/*
 * Declares an empty internal class with no members or behavior.
 */
namespace CylaLia.ProcessForce.Queries
{
    internal class Query
    {
    }
}
