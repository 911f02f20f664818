/*
 * Holds process-wide static values (an item id, a form id and a context-menu flag) that every
 * caller shares. Ids start empty and the flag false, and each keeps its last assigned value.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
  internal class FormSettingsHolder
  {
    private static string itemUniqueId = "";
    private static string formUniqueId = "";
    private static bool isContextMenuInitialized = false;
    public const string FormSettingsContextMenuId = "5890";

    public static string ItemUniqueId
    {
      get { return itemUniqueId; }
      set { itemUniqueId = value; }
    }

    public static string FormUniqueId
    {
      get { return formUniqueId; }
      set { formUniqueId = value; }
    }

    public static bool IsContextMenuInitialized
    {
      get { return isContextMenuInitialized; }
      set { isContextMenuInitialized = value; }
    }
  }
}
