/*
 * Carries a menu caption, menu ID and UDO code as settable text.
 */
namespace CylaLia.ProcessForce.Tools.Menu
{
    class DictionaryUdoMenu
    {
        public string MenuCaption {get;set;}
        public string UdoCode {get;set;}
        public string MenuId { get; set; }
    }
}
