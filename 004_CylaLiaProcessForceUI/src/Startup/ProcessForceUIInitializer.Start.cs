using CylaLia.Core.UI.Startup;

namespace CylaLia.ProcessForce.UI.Startup
{
    /// <summary>
    /// The other half of the add-on's initializer: the framework's start runs CustomInitialize.
    /// </summary>
    public partial class ProcessForceUIInitializer : UIInitializer
    {
        protected override void OnInitialize()
        {
            CustomInitialize();
        }

        private void InitializeVersionNumber()
        {
            SetVersion();
        }
    }
}
