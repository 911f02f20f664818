/*
 * Binds a class to UDO DORBEFEN_Class over table DORBEFEN_OCLS as a bean with no registered
 * children. All five columns are strings read and written through the base Get and Set; the
 * attribute gives one ObjectTypes value, where Category gives two.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.CommonMasterData.Class
{
    [UDOObject(ObjectTypes.Class)]
    public class Class : UDOBean, IClass
    {
        public Class(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Class"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCLS"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_Entity { get { return Get<string>(); } set { Set(value); } }
        public string U_OutOfService { get { return Get<string>(); } set { Set(value); } }
    }
}
