/*
 * Parses an XML string once and rewrites the last child of each time field into an hours:minutes
 * form. It then returns the edited document as text. Callers construct the converter, call
 * ConvertTimeValues and then GetConverterString, since the conversion edits the stored document in
 * place.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.MORSelector
{
    public class TimeValueConverter
    {
        private XDocument _document;
        public TimeValueConverter(string xmlInput)
        {
            var xdoc = XDocument.Parse(xmlInput);
            this._document = xdoc;
        }

        [Log]
        public void ConvertTimeValues()
        {
            foreach (var node in new NodeExtractor().ExtractTimeNodes(this._document))
            {
                ConvertTimeValueWorker(node);
            }
        }

        private void ConvertTimeValueWorker(XElement node)
        {
            XElement field = node.LastNode as XElement;
            String fieldValue = field.Value;
            if (fieldValue.Equals("0"))
            {
                field.Value = String.Empty;
            }
            // Length is checked on the original text, so "930" becomes "0930" and then "09:30",
            // and "1245" becomes "12:45". Any other length, including the "0" just cleared, keeps
            // its current value.
            if (fieldValue.Count() == 3)
            {
                fieldValue = fieldValue.Insert(0, "0");
                fieldValue = fieldValue.Insert(2, ":");
                field.Value = fieldValue;
            }
            else if (fieldValue.Count() == 4)
            {
                fieldValue = fieldValue.Insert(2, ":");
                field.Value = fieldValue;

            }
        }

        [Log]
        public String GetConverterString()
        {
            return this._document.ToString();
        }
    }
}
