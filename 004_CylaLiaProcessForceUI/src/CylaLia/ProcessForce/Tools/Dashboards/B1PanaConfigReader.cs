/*
 * Reads form and item descriptions from an XML file and caches them in static dictionaries. The
 * file's path comes from the b1PanaConfig app setting, and the file is loaded once, when the class
 * is first used. GetForms maps each Form id to its description. GetFormFields maps the ids of Item
 * elements under forms with a given id to their descriptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.Tools.Dashboards
{
    public class B1PanaConfigReader
    {
        static Dictionary<string, string> _forms = null;
        static Dictionary<string, Dictionary<string, string>> _formFields = null;
        /// <summary>
        /// A static initializer loads the file, so a missing setting or unreadable file makes the
        /// first use of the class throw a TypeInitializationException.
        /// </summary>
        static XDocument xDoc =
            System.Xml.Linq.XDocument.Load(System.Configuration.ConfigurationManager.AppSettings["b1PanaConfig"]);

        public static Dictionary<string, string> GetForms()
        {
            // A filled cache is returned as is, but an empty one is rebuilt, so a file with no
            // Form elements is scanned again on every call.
            if (_forms != null && _forms.Count > 0)
                return _forms;

            if (_forms == null)
            {
                _forms = new Dictionary<string, string>();
            }

            foreach (var f in xDoc.Descendants("Form").Select(form => new { id = form.Attribute("id").Value, description = form.Attribute("description").Value}))
            {
                // Indexer assignment means a repeated form id keeps the last description rather
                // than throwing.
                _forms[f.id] = f.description;
            }

            return _forms;
        }

        public static Dictionary<string, string> GetFormFields(string formId)
        {
            string fId = formId;
            // Each form id is cached after its first lookup, even when no form matched and the
            // result is empty.
            if (_formFields != null && _formFields.ContainsKey(fId))
                return _formFields[fId];

            if (_formFields == null)
            {
                _formFields = new Dictionary<string, Dictionary<string, string>>();
            }

          // Pairs every Item with its enclosing Form and keeps those whose form id matches;
          // ToDictionary throws if two matching items share an id.
          Dictionary<string, string> r = xDoc.Descendants("Form").SelectMany(form => form.Descendants("Item"), (form, item) => new { form, item }).Where(a => a.form.Attribute("id").Value == fId)
          .Select(a => new { id = a.item.Attribute("id").Value, description = a.item.Attribute("description").Value }).ToDictionary(t => t.id, t => t.description);
            _formFields[fId] = r;
            return _formFields[fId];
        }
    }
}
