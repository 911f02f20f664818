/*
 * Keeps chosen items on a form growing and shrinking with the form while never letting the form's
 * reference size drop below a minimum. The constructor scales that minimum by the client's font
 * height, and each Resize call adds the change in form size since the previous call to every named
 * item. The per-instance current size is the shared state between calls, so one instance must
 * serve one form and be called after each resize in order. The static helpers read a form's
 * design-time height or width from an XML form definition, which can feed the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    /// <summary>
    /// Create one instance per form; its stored current size makes each Resize depend on the one
    /// before it.
    /// </summary>
    class RectangleResizer
    {
        /// <summary>
        /// Minimum form size after font scaling; smaller forms are treated as this size.
        /// </summary>
        private int defaultHeight;
        private int defaultWidth;
        /// <summary>
        /// Form size that the items' present sizes correspond to, used as the base for the next
        /// delta.
        /// </summary>
        private int currentHeight;
        private int currentWidth;
        /// <summary>
        /// Working values that only hold meaning during a Resize call and are zeroed afterwards.
        /// </summary>
        private int newHeight;
        private int newWidth;
       
        /// <summary>
        /// Arguments are height first, then width. For example, a FontHeight of 12 with 500 by 800
        /// gives height (int)(500*1.15)=575 and width (int)(800*1.195)=956, truncated toward zero.
        /// </summary>
        public RectangleResizer(int defaultHeight, int defaultWidth)
        {
            // Only the listed even sizes and 36 change the defaults. Font height 10, the odd sizes
            // and any unlisted value keep the given size.
            switch (Core.Connection.ConnectionHolder.Application.FontHeight)
            {
                case 9:
                    defaultWidth = (int)(defaultWidth * 0.95);
                    defaultHeight = (int)(defaultHeight * 0.92);
                    break;
                case 10:
                    break;
                case 11:
                    defaultWidth = (int)(defaultWidth * 1.052);
                    defaultHeight = (int)(defaultHeight * 1.075);
                    break;
                case 12:
                    defaultWidth = (int)(defaultWidth * 1.195);
                    defaultHeight = (int)(defaultHeight * 1.15);
                    break;
                case 13:
                    break;
                case 14:
                    defaultWidth = (int)(defaultWidth * 1.36);
                    defaultHeight = (int)(defaultHeight * 1.38);
                    break;
                case 15:
                    break;
                case 16:
                    defaultWidth = (int)(defaultWidth * 1.56);
                    defaultHeight = (int)(defaultHeight * 1.53);
                    break;
                case 17:
                    break;
                case 18:
                    defaultWidth = (int)(defaultWidth * 1.8);
                    defaultHeight *= 2;
                    break;
                case 19:
                    break;
                case 20:
                    defaultWidth *= 2;
                    defaultHeight = (int)(defaultHeight * 2.2);
                    break;
                case 21:
                    break;
                case 22:
                    defaultWidth = (int)(defaultWidth * 2.25);
                    defaultHeight = (int)(defaultHeight * 2.5);
                    break;
                case 23:
                    break;
                case 24:
                    defaultWidth = (int)(defaultWidth * 2.4);
                    defaultHeight = (int)(defaultHeight * 2.9);
                    break;
                case 25:
                    break;
                case 26:
                    defaultWidth = (int)(defaultWidth * 2.6);
                    defaultHeight = (int)(defaultHeight * 3.3);
                    break;
                case 27:
                    break;
                case 28:
                    defaultWidth = (int)(defaultWidth * 2.8);
                    defaultHeight = (int)(defaultHeight * 3.7);
                    break;
                case 36:
                    defaultWidth = (int)(defaultWidth * 3.3);
                    defaultHeight = (int)(defaultHeight * 4.1);
                    break;
            }
            // Current starts at the default, so the first Resize moves the items by the form's
            // excess over the default size.
            this.defaultHeight = defaultHeight;
            this.defaultWidth = defaultWidth;
            this.currentHeight = defaultHeight;
            this.currentWidth = defaultWidth;
            this.newHeight = 0;
            this.newWidth = 0;
        }

        /// <summary>
        /// Both overloads run the same steps, for the DisposableForm wrapper and for a raw
        /// SAPbouiCOM.Form. Each UID must name an item on the form, or Items.Item throws and the
        /// exception propagates.
        /// </summary>
        public void Resize(Core.UI.Disposable.Form.DisposableForm form, params string[] rectangleUIDs)
        {
            try
            {
                newHeight = form.Height;
                newWidth = form.Width;

                int tempCurrentH = form.Height;
                int tempCurrentW = form.Width;

                // The form size is clamped up to the default, so items never shrink below the
                // sizes they have at default form size.
                if (newHeight < defaultHeight)
                {
                    newHeight = defaultHeight;
                }

                if (newWidth < defaultWidth)
                {
                    newWidth = defaultWidth;
                }

                // Both branches add newHeight minus currentHeight. For example, current 400 and
                // form 500 makes items 100 taller, and a later form height of 300 is clamped to
                // 400 and makes them 100 shorter.
                if (newHeight > currentHeight)
                {
                    for (int i = 0; i < rectangleUIDs.Length; i++)
                    {
                        form.Items.Item(rectangleUIDs[i]).Height += newHeight - currentHeight;
                    }
                }
                else
                {
                    for (int i = 0; i < rectangleUIDs.Length; i++)
                    {
                        form.Items.Item(rectangleUIDs[i]).Height -= currentHeight - newHeight;
                    }
                }

                // Width follows the same delta rule as height, independently.
                if (newWidth > currentWidth)
                {
                    for (int i = 0; i < rectangleUIDs.Length; i++)
                    {
                        form.Items.Item(rectangleUIDs[i]).Width += newWidth - currentWidth;
                    }
                }
                else
                {
                    for (int i = 0; i < rectangleUIDs.Length; i++)
                    {
                        form.Items.Item(rectangleUIDs[i]).Width -= currentWidth - newWidth;
                    }
                }

                // The stored current size becomes the value the items were just adjusted to, so
                // the next call applies only the further change.
                if (newHeight < defaultHeight)
                {
                    currentHeight = tempCurrentH;
                }
                else
                {
                    currentHeight = newHeight;
                }

                if (newWidth < defaultWidth)
                {
                    currentWidth = tempCurrentW;
                }
                else
                {
                    currentWidth = newWidth;
                }

                newHeight = 0;
                newWidth = 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same algorithm for a SAPbouiCOM.Form. It keeps separate state only if a separate
        /// instance is used.
        /// </summary>
        public void Resize(SAPbouiCOM.Form form, params string[] rectangleUIDs)
        {
            try
            {
                newHeight = form.Height;
                newWidth = form.Width;

                int tempCurrentH = form.Height;
                int tempCurrentW = form.Width;

                if (newHeight < defaultHeight)
                {
                    newHeight = defaultHeight;
                }

                if (newWidth < defaultWidth)
                {
                    newWidth = defaultWidth;
                }

                // The delta is applied with the same sign and size in either branch, and items
                // keep their own offsets from the form.
                if (newHeight > currentHeight)
                {
                    for (int i = 0; i < rectangleUIDs.Length; i++)
                    {
                        form.Items.Item(rectangleUIDs[i]).Height += newHeight - currentHeight;
                    }
                }
                else
                {
                    for (int i = 0; i < rectangleUIDs.Length; i++)
                    {
                        form.Items.Item(rectangleUIDs[i]).Height -= currentHeight - newHeight;
                    }
                }

                if (newWidth > currentWidth)
                {
                    for (int i = 0; i < rectangleUIDs.Length; i++)
                    {
                        form.Items.Item(rectangleUIDs[i]).Width += newWidth - currentWidth;
                    }
                }
                else
                {
                    for (int i = 0; i < rectangleUIDs.Length; i++)
                    {
                        form.Items.Item(rectangleUIDs[i]).Width -= currentWidth - newWidth;
                    }
                }

                // Records the base size for the next call to this overload.
                if (newHeight < defaultHeight)
                {
                    currentHeight = tempCurrentH;
                }
                else
                {
                    currentHeight = newHeight;
                }

                if (newWidth < defaultWidth)
                {
                    currentWidth = tempCurrentW;
                }
                else
                {
                    currentWidth = newWidth;
                }

                newHeight = 0;
                newWidth = 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns 0 when the file has no form element with that uid, when the attribute is
        /// missing, or when it is not an integer. The file is loaded again on every call.
        /// </summary>
        public static int GetDefaultHeight(string filePath, string formUid)
        {
            int height = 0;

            // Descendants searches all depths, so nested form elements also match. If more than
            // one matches, the first in document order wins.
            IEnumerable<string> value = XDocument.Load(filePath).Descendants("form").
                            Where(node => (string)node.Attribute("uid") == formUid).
                            Select(node => (string)node.Attribute("height"));

            // A null string from FirstOrDefault makes TryParse fail and set height to 0, which the
            // method then returns.
            int.TryParse(
                value.FirstOrDefault()
                                 , out height);

            return height;
        }
        /// <summary>
        /// Mirrors GetDefaultHeight for the width attribute, with the same 0 result on a missing or
        /// bad value.
        /// </summary>
        public static int GetDefaultWidth(string filePath, string formUid)
        {
            int width = 0;

            IEnumerable<string> value = XDocument.Load(filePath).Descendants("form").
                            Where(node => (string)node.Attribute("uid") == formUid).
                            Select(node => (string)node.Attribute("width"));

            int.TryParse(
                value.FirstOrDefault()
                                 , out width);

            return width;
        }
    }
}
