/*
 * Maps the item text UDO DORBEFEN_IText onto its header table DORBEFEN_OITX with three string
 * fields, Code, Name and U_GrpCode, each read and written through the bean's Get and Set; it
 * registers no child collections, so the constructor only passes the token on.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemText
{
    /// <summary>Item text (UDO DORBEFEN_IText, header DORBEFEN_OITX; its group code as the screen sets it).</summary>
    public interface IItemText : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_GrpCode { get; set; }
    }

    [UDOObject(ObjectTypes.ItemText)]
    public class ItemText : UDOBean, IItemText
    {
        public ItemText(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_IText"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OITX"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
    }
}
