using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>
        /// Fills each user data source of the form that is named after one of the object's header
        /// fields (as U_BtchTmpl) with that field's value.
        /// </summary>
        public void FillAllUserDataSource(Form form)
        {
            foreach (UserDataSource source in form.DataSources.UserDataSources)
            {
                if (FieldDictionary.ContainsKey(source.UID))
                {
                    source.ValueEx = ToText(FieldDictionary[source.UID].Value);
                }
            }
        }
    }
}
