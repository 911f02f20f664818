/*
 * Declares printer master data and binds it to its UDO, whose code and header table share the name
 * DORBEFEN_OPMD. Every property reads and writes through the inherited Get and Set, and the
 * constructor only passes the token on.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PrinterMasterData
{
    /// <summary>Printer master data (UDO and header DORBEFEN_OPMD; fields as the database part declares them).</summary>
    public interface IPrinterMasterData : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_PrinterName { get; set; }
        string U_PrinterAddress { get; set; }
        string U_PrinterCode { get; set; }
    }

    [UDOObject(ObjectTypes.DORBEFEN_OPMD, ObjectTypes.PrinterMasterData, ObjectTypes.cPF_UDO_PrinterMasterData, ObjectTypes.otPrinterMasterData, ObjectTypes.udoPrinterMasterData)]
    public class PrinterMasterData : UDOBean, IPrinterMasterData
    {
        public PrinterMasterData(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OPMD"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPMD"; }
        }

        /// <summary>
        /// All five fields are strings read and written with Get&lt;string&gt;, matching the five
        /// the interface declares.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_PrinterName { get { return Get<string>(); } set { Set(value); } }
        public string U_PrinterAddress { get { return Get<string>(); } set { Set(value); } }
        public string U_PrinterCode { get { return Get<string>(); } set { Set(value); } }
    }
}
