// Stand-in for the ERP's DI API (SAPbobsCOM): how an item is issued first (the item's IssuePriBy):
// by its serial and batch numbers (0) or by its bin locations (1).
namespace SAPbobsCOM
{
    public enum IssuePrimarilyByEnum
    {
        ipbSerialAndBatchNumbers = 0,
        ipbBinLocations = 1,
    }
}
