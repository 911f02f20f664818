/*
 * Holds the saved id, width and visibility of one column; the one-argument constructor defaults to
 * width 40 and visible, and the other takes all three values.
 */
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings
{
    class ColumnSettings
    {
        public string Id { get; set; }
        public int Width { get; set; }
        public bool IsVisible { get; set; }

        public ColumnSettings(string id)
        {
            Id = id;
            Width = 40;
            IsVisible = true;
        }

        public ColumnSettings(string id, int width, bool isVisible)
        {
            Id = id;
            Width = width;
            IsVisible = isVisible;
        }
    }
}
