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
    }
}
