// Stand-in for the ERP's DI API (SAPbobsCOM): requested by the UI stand-in (the client hands out this company).
namespace SAPbobsCOM
{
    public partial class Company
    {
    }
}
