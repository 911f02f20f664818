/*
 * Two values naming which API a call goes through: UIAPI or DIAPI.
 */
namespace CylaLia.ProcessForce.CostAccounting
{
    public enum CallTypes
    {
        UIAPI,
        DIAPI,
    }
}
