using CylaLia.ProcessForce.API.Configuration;

namespace CylaLia.ProcessForce.API.Globals
{
    /// <summary>Values of the add-on the screens share.</summary>
    public static class PFGlobals
    {
        /// <summary>The item of the production orders MRP creates for coproducts (general settings).</summary>
        public static string defaultCoProductComponent
        {
            get { return GeneralSettings.MrpProductionOrderComponent; }
        }
    }
}
