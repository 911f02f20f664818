/*
 * Declares empty groups for the serial template form's data tables, database data sources and user
 * data sources; none of them defines members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SerialTemplate
{
    internal partial class SerialTemplateForm
    {
        internal sealed partial class DataSources
        {
            internal class DataTables
            {
            }

            internal class DbDataSources
            {
            }

            internal sealed class UserDataSources
            {
            }
        }
    }
}
