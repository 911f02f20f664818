/*
 * Reads form-to-matrix bindings from an XML file once and answers per-form queries about them. The
 * static constructor of FormBindingsExtractor fills one shared list of FormBindings, each holding
 * Binding records of pane level, matrix id and translation id. Every lookup filters that list by
 * form type and then by pane level. A form type with no entry gives an empty FormBindings, so
 * lookups for it return zero or an empty dictionary instead of failing.
 */
using NLog;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.Tools.BindingExtractor
{
    public class NoBindingException : ApplicationException
    {
        public NoBindingException(string message) : base(message)
        {
        }

        public NoBindingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ExtractionException : ApplicationException
    {
        public ExtractionException(string message) : base(message)
        {
        }

        public ExtractionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    internal class FormBindings
    {
        private string formType;
        private List<Binding> bindings;

        public FormBindings()
        {
            formType = "";
            bindings = new List<Binding>();
        }

        public FormBindings(string formType, List<Binding> bindings)
        {
            this.formType = formType;
            this.bindings = bindings;
        }

        public string FormType { get => formType; set => formType = value; }

        public List<Binding> Bindings { get => bindings; set => bindings = value; }
    }

    internal class Binding
    {
        private int paneLevel;
        private string matrixId;
        private string translationId;

        public Binding(int paneLevel, string matrixId, string translationId)
        {
            this.paneLevel = paneLevel;
            this.matrixId = matrixId;
            this.translationId = translationId;
        }

        public int PaneLevel { get => paneLevel; set => paneLevel = value; }
        public string MatrixId { get => matrixId; set => matrixId = value; }
        public string TranslationId { get => translationId; set => translationId = value; }
    }

    internal class FormBindingsExtractor
    {
        private static List<FormBindings> formBindings;

        /// <summary>
        /// Runs once, before the first use of any static member. An ExtractionException thrown here
        /// reaches callers wrapped in a TypeInitializationException, and the class cannot be used
        /// for the rest of the process.
        /// </summary>
        static FormBindingsExtractor()
        {
            formBindings = new List<FormBindings>();
            Initialize();
        }

        private static void Initialize()
        {
            try
            {
                // The path depends on the process working directory, not on where the assembly is
                // stored.
                XDocument doc = XDocument.Load(Path.Combine(Environment.CurrentDirectory, "UI\\Data\\bindings.xml"));

                foreach (XElement form in doc.Descendants("Form"))
                {
                    // A Form without a FormType attribute makes Value throw
                    // NullReferenceException. The catch below turns this into an
                    // ExtractionException.
                    var formType = form.Attribute("FormType").Value;

                    FormBindings bindings = new FormBindings();
                    bindings.FormType = formType;

                    // Looks up the first Form with this FormType again and takes all its Binding
                    // descendants, including nested ones. If two Form elements share a type, both
                    // entries get the first element's bindings.
                    foreach (XElement node in doc.Descendants("Form").Where(node => (string)node.Attribute("FormType") == formType).Select(node => node.Descendants("Binding")).First())
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text. A missing
                        // attribute throws as well, and either failure aborts the whole load.
                        int paneLevel = Convert.ToInt32(node.Attribute("PaneLevel").Value);
                        string matrixId = node.Attribute("MatrixId").Value;
                        string translationId = node.Attribute("TranslationId").Value;
                        bindings.Bindings.Add(new Binding(paneLevel, matrixId, translationId));
                    }

                    formBindings.Add(bindings);
                }
            }
            catch (Exception ex)
            {
                throw new ExtractionException("Bindings configuration could not be extracted.", ex);
            }
        }

        /// <summary>
        /// Returns the shared list itself, so a change a caller makes is seen by every later
        /// lookup.
        /// </summary>
        public static List<FormBindings> GetFormBindings()
        {
            return formBindings;
        }

        public static FormBindings GetFormBindings(String formType)
        {
            // If several entries share the type, only the first is used.
            IEnumerable<FormBindings> bindings = formBindings.Where(binding => binding.FormType == formType);
            if (bindings.Count() == 0)
            {
                return new FormBindings();
            }
            else
            {
                return bindings.First();
            }
        }

        /// <summary>
        /// Counts the bindings at the given pane level. For example, bindings at levels 1, 1 and 2
        /// give 2 for level 1 and 0 for level 3.
        /// </summary>
        public static int GetMatrixCount(String formType, int paneLevel)
        {
            int matrixCount = 0;

            FormBindings bindings = GetFormBindings(formType);

            foreach (var binding in bindings.Bindings)
            {
                if (binding.PaneLevel == paneLevel)
                {
                    matrixCount++;
                }

            }

            return matrixCount;
        }

        /// <summary>
        /// Maps matrix id to translation id for one pane level. Two bindings with the same MatrixId
        /// at that level make Add throw ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetMatrixData(String formType, int paneLevel)
        {
            Dictionary<string, string> matrixData = new Dictionary<string, string>();

            FormBindings bindings = GetFormBindings(formType);

            foreach (var binding in bindings.Bindings)
            {
                if (binding.PaneLevel == paneLevel)
                {
                    matrixData.Add(binding.MatrixId, binding.TranslationId);
                }
            }
            
            return matrixData;
        }
    }
}
