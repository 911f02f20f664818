/*
 * Declares empty nested classes that group the preferred vendors form's user data sources into
 * header and row sections; neither class has any members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PreferredVendors
{
    internal partial class PreferredVendorsForm
    {
        internal partial class DataSources
        {
            internal sealed class UserDataSources
            {
                internal class Header
                {
                }

                internal class Rows
                {
                }
            }
        }
    }
}
