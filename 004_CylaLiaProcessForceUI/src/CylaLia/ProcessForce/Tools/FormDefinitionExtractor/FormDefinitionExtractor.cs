/*
 * Scans every file whose name ends in Form.xml under UI\Forms in the current working directory,
 * including subfolders, and maps each file path to the values of one attribute, FormType by
 * default, found on its form elements. With this map a form type can be resolved back to the XML
 * file that declares it. The constructor fixes the folder and the file list once.
 * GetAttributeValues must then fill the map before GetFilePath can find anything, and each public
 * step wraps any failure in its own exception type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.FormDefinitionExtractor
{
    internal class FormDefinitionExtractor
    {
        private string attribute;

        /// <summary>
        /// Key is a file path and value is that file's attribute values in document order; a file
        /// with no matching form still gets an empty list.
        /// </summary>
        private Dictionary<string, List<String>> attributeValues;

        private string folderPath;

        private List<string> filePaths;

        [Log(AttributeExclude = true)]
        public FormDefinitionExtractor()
        {
            try
            {
                attribute = "FormType";
                attributeValues = new Dictionary<string, List<String>>();
                // Must come before GetFilePaths, which reads folderPath; a missing folder makes
                // Directory.GetFiles throw, which surfaces as InitializationException.
                folderPath = GetFolderPath();
                filePaths = GetFilePaths();
            }
            catch (Exception ex)
            {
                throw new InitializationException("Initialization failed.", ex);
            }
        }

        /// <summary>
        /// this() runs first, so the file list is built before the attribute is replaced; attribute
        /// is read only later, by GetAttributeValues.
        /// </summary>
        public FormDefinitionExtractor(string attribute) : this()
        {
            this.attribute = attribute;
        }

        private string GetFolderPath()
        {
            return System.IO.Path.Combine(Environment.CurrentDirectory, "UI", "Forms");
        }

        private List<string> GetFilePaths()
        {
            List<string> paths = new List<string>();
            // For example, Sales\PickForm.xml matches, while PickFormOld.xml does not end in
            // Form.xml and is skipped.
            paths.AddRange(System.IO.Directory.GetFiles(folderPath, "*Form.xml", System.IO.SearchOption.AllDirectories));
            return paths;
        }

        [Log]
        public bool GetAttributeValues()
        {
            bool result;

            try
            {
                foreach (string path in filePaths)
                {
                    IEnumerable<string> query = XDocument.Load(path).Descendants("form")
                                                        .Where(form => form.Attribute(attribute) != null)
                                                        .Select(form => form.Attribute(attribute).Value);

                    // Add throws on a key that is already present, so a second call re-adds the
                    // same paths and fails as DataRetrievingException.
                    attributeValues.Add(path, query.ToList());
                }

                // The method either returns true or throws; it never returns false.
                result = true;
            }
            catch (Exception ex)
            {
                throw new DataRetrievingException("Data could not be retrieved.", ex);
            }

            return result;
        }

        [Log]
        public string GetFilePath(string formType)
        {
            try
            {
                if (string.IsNullOrEmpty(formType)) throw new Exception("Invalid form type.");

                // Returns the first file found that lists the type, so if two files share a form
                // type only one path is ever returned.
                foreach (var attributeValue in attributeValues)
                {
                    foreach (var item in attributeValue.Value)
                    {
                        if (formType == item)
                        {
                            return attributeValue.Key;
                        }
                    }
                }

                // Also reached when GetAttributeValues was never called, because the map is then
                // empty.
                throw new Exception("Unknown form type.");
            }
            catch (Exception ex)
            {
                throw new DataRetrievingException("XML file path could not be retrieved.", ex);
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by a caller affect later
        /// GetFilePath lookups.
        /// </summary>
        public Dictionary<string, List<string>> AttributeValues { get => attributeValues; }
    }
}
