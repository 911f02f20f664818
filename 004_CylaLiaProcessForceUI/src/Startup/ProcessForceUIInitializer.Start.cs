using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Startup;
using CylaLia.ProcessForce.API.Models.BaseUIObjects;

namespace CylaLia.ProcessForce.UI.Startup
{
    /// <summary>
    /// The other half of the add-on's initializer: the framework's start builds the add-on's menus
    /// from its menu file (as a language change builds them again), then runs CustomInitialize.
    /// </summary>
    public partial class ProcessForceUIInitializer : UIInitializer
    {
        protected override void OnInitialize()
        {
            new MenuManager("UI/Menu/menu.xml", SboModel.SboApp, "DORBEFEN_MENU", false);
            CustomInitialize();
        }

        private void InitializeVersionNumber()
        {
            SetVersion();
        }
    }
}
