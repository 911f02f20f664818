/*
 * Item mass replace validation outcomes: Success is 0 and the default, and each error has its own
 * code from 1 to 6.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemMassReplace
{
    public enum ValidationResult
    {
        Success = 0,
        InvalidOriginalItemCodeError = 1,
        InvalidNewItemCodeError = 2,
        ItemsAreTheSameError = 3,
        InvalidQuantityRatio = 4,
        InvalidScrapRatio = 5,
        NoDefaultWarehouseForNewItem = 6,
    }
}
