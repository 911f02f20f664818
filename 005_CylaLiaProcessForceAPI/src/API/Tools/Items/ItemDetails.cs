namespace CylaLia.ProcessForce.API.Tools.Items
{
    /// <summary>An item's details and bill of materials by its code (the company's token), as ItemUtils gives them.</summary>
    public static class ItemDetails
    {
        public static string GetItemDetailCode(string code)
        {
            return ItemUtils.ItemDetails.GetItemDetailCode(string.Empty, code);
        }

        public static string GetBomCode(string code, string revision)
        {
            return ItemUtils.Technology.GetBomCode(string.Empty, code, revision);
        }
    }
}
