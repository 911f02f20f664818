// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a client screen the add-on extends is registered with its layout as it stands (AddForm), then
// with the items that grow with it (LoadScalingData). When the screen is resized (the item event
// dispatch calls Scale after the handlers), each such item grows by as much as the screen did,
// its columns in proportion when the item asks for it.

using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Resizing
{
    public static partial class FormResizer
    {
        private sealed class Layout
        {
            internal int Width, Height;
            internal readonly Dictionary<string, int[]> Sizes = new Dictionary<string, int[]>();
            internal List<Control> Controls = new List<Control>();
        }

        private static readonly Dictionary<string, Layout> layouts = new Dictionary<string, Layout>();

        public static void AddForm(Form form)
        {
            var layout = new Layout { Width = form.Width, Height = form.Height };
            foreach (Item item in form.Items)
            {
                layout.Sizes[item.UniqueID] = new[] { item.Width, item.Height };
            }
            lock (layouts) layouts[form.UniqueID] = layout;
        }

        public static void LoadScalingData(Form form, List<Control> controls)
        {
            Layout layout;
            lock (layouts)
            {
                if (!layouts.TryGetValue(form.UniqueID, out layout)) return;
                layout.Controls = controls ?? new List<Control>();
            }
            Scale(form);
        }

        /// <summary>Fits the registered items of a registered form to its present size.</summary>
        internal static void Scale(Form form)
        {
            Layout layout;
            lock (layouts)
            {
                if (form == null || !layouts.TryGetValue(form.UniqueID, out layout)) return;
            }
            foreach (Control control in layout.Controls)
            {
                int[] size;
                if (!layout.Sizes.TryGetValue(control.UniqueID, out size)) continue;
                Item item = form.Items.Item(control.UniqueID);
                int oldWidth = item.Width;
                item.Width = System.Math.Max(1, size[0] + form.Width - layout.Width);
                item.Height = System.Math.Max(1, size[1] + form.Height - layout.Height);
                if (control.ResizeColumns && oldWidth > 0 && item.Width != oldWidth)
                {
                    ScaleColumns(item.Specific, item.Width / (double)oldWidth);
                }
            }
        }

        private static void ScaleColumns(object specific, double factor)
        {
            if (specific is Grid grid)
            {
                for (int i = 0; i < grid.Columns.Count; i++)
                    grid.Columns.Item(i).Width = (int)(grid.Columns.Item(i).Width * factor);
            }
            else if (specific is Matrix matrix)
            {
                for (int i = 0; i < matrix.Columns.Count; i++)
                    matrix.Columns.Item(i).Width = (int)(matrix.Columns.Item(i).Width * factor);
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a screen's last step of its set-up; the form is never left smaller than the size its XML gives.
namespace CylaLia.Core.UI.Resizing
{
    public static partial class FormResizer
    {
        public static void ResizeFormOnInitialize(Form form, string formType, int originalXmlWidth, int originalXmlHeight)
        {
            int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
            int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
            if (width != form.Width || height != form.Height)
                form.Resize(width, height);
        }
    }
}
