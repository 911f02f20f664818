/*
 * Three daemon states; Started comes first, so it is the default value, not NotStarted.
 */
namespace CylaLia.ProcessForce.Model
{
    public enum DeamonStatus
    {
        Started,
        NotStarted,
        Error
    }
}
