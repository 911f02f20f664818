using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>
        /// Reloads from the database every open form of the type given that shows the record whose
        /// key column (of the form's data source tableName) holds keyValue, through the object's UDO,
        /// so that a change saved elsewhere shows there.
        /// </summary>
        public static void FindFormAndRefresh(string formType, string tableName, string keyColumn, string keyValue, ObjectTypes objectType)
        {
            foreach (Form form in ConnectionHolder.Application.Forms)
            {
                if (form.TypeEx != formType)
                    continue;
                DBDataSource source = form.DataSources.DBDataSources.Item(tableName);
                if (source.Size == 0 || source.GetValue(keyColumn, 0).Trim() != keyValue.Trim())
                    continue;
                IUDOBean document = UdoFactoryClass.CreateDocument(string.Empty, objectType);
                if (document.GetByKey(keyValue.Trim()) != 0)
                    continue;
                ((UIUDOBean)document).LoadToForm(form);
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }
    }
}
