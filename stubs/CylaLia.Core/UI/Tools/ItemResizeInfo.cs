// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// How one item follows its form when FormResizeInfo resizes it: its size grows in proportion
// (RelativeSize), stays (ResizeNone, Fix) or stays while the item moves (Move); its place moves in
// proportion (RelativeLocation), stays (Fix) or keeps its distance to the form's right/bottom edge (Move).
namespace CylaLia.Core.UI.Tools
{
    public enum ResizeType
    {
        RelativeSize,
        ResizeNone,
        Fix,
        Move,
    }

    public enum LocationType
    {
        RelativeLocation,
        Fix,
        Move,
    }

    public partial interface IItemResizeInfo
    {
        string UniqueID { get; }

        ResizeType WidthResize { get; }

        ResizeType HeightResize { get; }

        LocationType LeftLocation { get; }

        LocationType TopLocation { get; }
    }

    public partial class ItemResizeInfo : IItemResizeInfo
    {
        public ItemResizeInfo(string uniqueID, ResizeType widthResize = ResizeType.RelativeSize, ResizeType heightResize = ResizeType.RelativeSize,
            LocationType leftLocation = LocationType.RelativeLocation, LocationType topLocation = LocationType.RelativeLocation)
        {
            UniqueID = uniqueID;
            WidthResize = widthResize;
            HeightResize = heightResize;
            LeftLocation = leftLocation;
            TopLocation = topLocation;
        }

        public string UniqueID { get; private set; }

        public ResizeType WidthResize { get; private set; }

        public ResizeType HeightResize { get; private set; }

        public LocationType LeftLocation { get; private set; }

        public LocationType TopLocation { get; private set; }
    }
}
