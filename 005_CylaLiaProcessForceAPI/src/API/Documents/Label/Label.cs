/*
 * Maps the label UDO DORBEFEN_Label onto header table DORBEFEN_OLAB, derives from
 * QualityControlUDOBean, and adds the name of the file kept for the label. DS_FileName looks that
 * name up in @DORBEFEN_BLOB by the label's Code and table name, and the form loading puts it into
 * the FileNameDs data source.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;

namespace CylaLia.ProcessForce.API.Documents.Label
{
    [UDOObject(ObjectTypes.udo_Label, ObjectTypes.Label)]
    public class Label : QualityControlUDOBean, ILabel
    {
        public Label(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Label"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OLAB"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_LabelCode { get { return Get<string>(); } set { Set(value); } }
        public string U_LabelName { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public string UdoTableName
        {
            get { return TableName; }
        }

        /// <summary>From the blob objects table (DORBEFEN_BLOB, as the framework's BlobManager keeps the file).</summary>
        public string DS_FileName
        {
            get
            {
                // The key columns pair with the values in order: U_TableCode takes Code and
                // U_TableName takes DORBEFEN_OLAB, with no @ prefix. Every read of this property
                // runs a query, and a null result becomes the empty string.
                return QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_BLOB", "U_FileName", new[] { "U_TableCode", "U_TableName" }, Code, UdoTableName) ?? string.Empty;
            }
        }

        /// <summary>The label is shown with the name of the file kept for it (FileNameDs).</summary>
        void UIUDOBean.LoadToForm(SAPbouiCOM.Form form)
        {
            LoadToForm(form);
            form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = DS_FileName;
        }
    }
}
