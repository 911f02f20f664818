// Stand-in for the ERP's DI API (SAPbobsCOM): the document members the pick documents' actions set (005
// Actions/Requested.s26pickact.PickDocumentActions.cs): the journal memo and a line's distribution rules.
namespace SAPbobsCOM
{
    public partial class Documents
    {
        public string JournalMemo { get { return G("JrnlMemo", string.Empty); } set { S("JrnlMemo", value); } }
    }

    public abstract partial class DocumentLinesBase
    {
        public string CostingCode { get { return G("OcrCode", string.Empty); } set { S("OcrCode", value); } }
        public string CostingCode2 { get { return G("OcrCode2", string.Empty); } set { S("OcrCode2", value); } }
        public string CostingCode3 { get { return G("OcrCode3", string.Empty); } set { S("OcrCode3", value); } }
        public string CostingCode4 { get { return G("OcrCode4", string.Empty); } set { S("OcrCode4", value); } }
        public string CostingCode5 { get { return G("OcrCode5", string.Empty); } set { S("OcrCode5", value); } }
    }
}
