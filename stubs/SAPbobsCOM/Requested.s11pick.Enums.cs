// Stand-in of the DI API: what an item's issues are chosen by first (the item's IssuePriBy).
namespace SAPbobsCOM
{
    public enum IssuePrimarilyByEnum
    {
        ipbSerialAndBatchNumbers = 0,
        ipbBinLocations = 1
    }
}
