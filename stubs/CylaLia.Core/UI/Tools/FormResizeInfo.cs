// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// A form's size as its XML gives it; on resize, every item keeps its place relative to the
// form's edges in proportion to how far the form grew.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public partial class FormResizeInfo
    {
        private sealed class Box
        {
            internal int Left, Top, Width, Height;
        }

        private readonly Dictionary<string, Box> items = new Dictionary<string, Box>();

        private int baseWidth;

        private int baseHeight;

        private readonly Dictionary<string, IItemResizeInfo> rules = new Dictionary<string, IItemResizeInfo>();

        public FormResizeInfo(string xmlFile, List<IItemResizeInfo> itemsResizeInfo)
            : this(xmlFile)
        {
            foreach (IItemResizeInfo rule in itemsResizeInfo ?? new List<IItemResizeInfo>())
            {
                rules[rule.UniqueID] = rule;
            }
        }

        public FormResizeInfo(string xmlFile)
        {
            XmlDocument document = new XmlDocument();
            document.Load(CylaLia.Core.UI.Forms.AbstractFormInitializer.FullPath(xmlFile));
            XmlElement form = document.GetElementsByTagName("form").OfType<XmlElement>().FirstOrDefault();
            if (form == null) return;
            baseWidth = Number(form, "width");
            baseHeight = Number(form, "height");
            foreach (XmlElement item in form.GetElementsByTagName("item").OfType<XmlElement>())
            {
                string uid = item.GetAttribute("uid");
                if (string.IsNullOrEmpty(uid)) continue;
                items[uid] = new Box { Left = Number(item, "left"), Top = Number(item, "top"), Width = Number(item, "width"), Height = Number(item, "height") };
            }
        }

        private static int Size(int size, double factor, ResizeType type)
        {
            return type == ResizeType.RelativeSize ? (int)Math.Round(size * factor) : size;
        }

        private static int Place(int place, double factor, int growth, LocationType type)
        {
            switch (type)
            {
                case LocationType.Fix: return place;
                case LocationType.Move: return place + growth;
                default: return (int)Math.Round(place * factor);
            }
        }

        private static int Number(XmlElement element, string name)
        {
            int.TryParse(element.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
            return value;
        }

        /// <summary>Takes the form's size as loaded as the size the XML layout belongs to.</summary>
        public void UpdateFromOnLoad(Form form)
        {
            if (baseWidth <= 0) baseWidth = form.Width;
            if (baseHeight <= 0) baseHeight = form.Height;
        }

        /// <summary>Places and sizes the items for the form's present size.</summary>
        public void Resize(ref Form form)
        {
            if (baseWidth <= 0 || baseHeight <= 0) return;
            double x = (double)form.Width / baseWidth;
            double y = (double)form.Height / baseHeight;
            foreach (KeyValuePair<string, Box> pair in items)
            {
                Item item;
                try
                {
                    item = form.Items.Item(pair.Key);
                }
                catch
                {
                    continue;
                }
                Box box = pair.Value;
                rules.TryGetValue(pair.Key, out IItemResizeInfo rule);
                item.Width = Size(box.Width, x, rule?.WidthResize ?? ResizeType.RelativeSize);
                item.Height = Size(box.Height, y, rule?.HeightResize ?? ResizeType.RelativeSize);
                item.Left = Place(box.Left, x, form.Width - baseWidth, rule?.LeftLocation ?? LocationType.RelativeLocation);
                item.Top = Place(box.Top, y, form.Height - baseHeight, rule?.TopLocation ?? LocationType.RelativeLocation);
            }
        }
    }
}
