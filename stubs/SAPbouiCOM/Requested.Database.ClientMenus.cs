// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's own screen for the management of
// user-defined fields (form type 31, the screen whose OK button the add-on's database setup hangs
// on), opened from an entry of the client's menu. The stand-in shows it with its OK (1) and Cancel
// (2) buttons only. Requested by the database install (issue 6); the owner absorbs it.
namespace SAPbouiCOM
{
    internal static partial class ClientMenus
    {
        internal const string UserDefinedFieldsManagement = "UDF_MANAGEMENT";
        internal const string UserDefinedFieldsManagementForm = "31";

        static partial void BuildClientScreens(Application app, MenuItem modules);

        static partial void OpenClientScreen(Application app, string uid);

        static partial void BuildClientScreens(Application app, MenuItem modules)
        {
            modules.SubMenus.AddEx(new MenuCreationParams { UniqueID = UserDefinedFieldsManagement, String = "User-Defined Fields - Management", Type = BoMenuType.mt_STRING });
        }

        static partial void OpenClientScreen(Application app, string uid)
        {
            if (uid != UserDefinedFieldsManagement)
                return;
            var form = app.Forms.Create(null, UserDefinedFieldsManagementForm);
            form.Title = "User-Defined Fields - Management";
            ((Button)form.Items.Add("1", BoFormItemTypes.it_BUTTON).Specific).Caption = "OK";
            ((Button)form.Items.Add("2", BoFormItemTypes.it_BUTTON).Specific).Caption = "Cancel";
            app.Forms.Show(form);
        }
    }
}
