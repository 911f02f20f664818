// Replacement of the maker's framework (CylaLia.Core), written from its callers: steps on a form that
// the screens share (the item group screen sets its group name, a user data source, through it).
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class FormTools
    {
        /// <summary>Sets the value of the form's user data source of the UID given.</summary>
        public static void SetUDSValue(Form form, string userDataSourceUid, string value)
        {
            form.DataSources.UserDataSources.Item(userDataSourceUid).Value = value;
        }
    }
}
