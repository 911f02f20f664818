// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a screen's last step of its set-up; the form is never left smaller than the size its XML gives.
using SAPbouiCOM;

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
