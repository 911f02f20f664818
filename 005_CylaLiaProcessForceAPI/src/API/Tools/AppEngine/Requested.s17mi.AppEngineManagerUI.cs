// The app engine's form opening mode as the maintainable item's context menu asks for it: the general
// settings' U_AEFormOpnMode (default F).
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Tools.AppEngine
{
    public static partial class AppEngineManagerUI
    {
        public static AEFormOpeningMode GetAEFormOpeningMode()
        {
            string mode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_AEFormOpnMode", "Code", "1");
            return (AEFormOpeningMode)(FieldValueConverter.ToFieldType(mode, typeof(AEFormOpeningMode)) ?? AEFormOpeningMode.SAPForm);
        }
    }
}
