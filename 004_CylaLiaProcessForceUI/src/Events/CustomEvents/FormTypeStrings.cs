namespace CylaLia.ProcessForce.UI.Events.CustomEvents
{
    /// <summary>Form types of the add-on's screens that their handlers name.</summary>
    internal static class FormTypeStrings
    {
        /// <summary>The menu configurator (UI/Forms/Custom/MenuConfigurator/DORBEFEN_MenuConfiguratorForm.xml).</summary>
        public const string MENU_CONFIGURATOR_FORM_UID = "DORBEFEN_MenuConfig";
    }
}
