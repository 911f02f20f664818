using System;
using System.Globalization;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Finds the record with the key (Code or DocEntry) given on a screen already open.</summary>
        public static Form OpenMasterDataForm(Form form, object key, ObjectTypes objectType)
        {
            string text = key == null ? string.Empty : Convert.ToString(key, CultureInfo.InvariantCulture).Trim();
            if (text.Length == 0)
            {
                return form;
            }
            DBDataSource main = form.DataSources.DBDataSources.Item(0);
            string keyField = HasField(main, "Code") ? "Code" : "DocEntry";
            form.Mode = BoFormMode.fm_FIND_MODE;
            main.SetValue(keyField, main.Offset, text);
            form.Items.Item("1").Click();
            return form;
        }
    }
}
