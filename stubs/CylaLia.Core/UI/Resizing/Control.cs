// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// An item that grows with its form when the form is resized (matrix or grid columns too).
namespace CylaLia.Core.UI.Resizing
{
    public partial class Control
    {
        public Control(string uniqueID, bool resizeColumns = true, bool updateSpacing = false)
        {
            UniqueID = uniqueID;
            ResizeColumns = resizeColumns;
            UpdateSpacing = updateSpacing;
        }

        public string UniqueID { get; private set; }

        public bool ResizeColumns { get; private set; }

        public bool UpdateSpacing { get; private set; }
    }
}
