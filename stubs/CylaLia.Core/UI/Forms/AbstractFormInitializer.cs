// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Base of the form initializers: a class marked [LoadForm] that loads its form from the form XML
// and sets it up (InitializeForm) when one of its menu entries is clicked.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.Core.UI.Forms
{
    public abstract partial class AbstractFormInitializer : IFormInitializer
    {
        private static int formCounter;

        protected Application application;

        protected AbstractFormInitializer(Application application)
        {
            this.application = application ?? CylaLia.Core.Connection.ConnectionHolder.Application;
            LoadFormAttribute attribute = GetType().GetCustomAttribute<LoadFormAttribute>(false);
            if (attribute != null)
            {
                FormTypeEx = attribute.FormType;
                XmlPath = attribute.XmlPath;
            }
        }

        /// <summary>The form type that [LoadForm] gives this initializer.</summary>
        public string FormTypeEx { get; protected set; }

        /// <summary>The form XML that [LoadForm] gives, relative to the program's folder.</summary>
        public string XmlPath { get; protected set; }

        /// <summary>The form's size as its XML gives it (set when the form is loaded).</summary>
        protected int originalXmlHeight;

        protected int originalXmlWidth;

        /// <summary>Sets up a form loaded from the XML.</summary>
        public virtual void InitializeForm(Form form)
        {
        }

        /// <summary>The items that move or grow with the form when it is resized (none by default).</summary>
        public virtual List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            return null;
        }

        /// <summary>Lets the initializer change the form XML before the client loads it.</summary>
        protected virtual void ReplacePartOfXml(ref XmlDocument xmlDocument)
        {
        }

        private bool loading;

        /// <summary>Loads the form from the initializer's XML file and initializes it.</summary>
        public virtual Form LoadForm()
        {
            // An initializer that overrides LoadForm(string) and calls base.LoadForm() from there
            // gets the loading itself, not its own override again.
            if (loading) return Load(null);
            loading = true;
            try
            {
                return LoadForm(null);
            }
            finally
            {
                loading = false;
            }
        }

        /// <summary>Loads the form from the given form XML, or from the initializer's XML file when none is given, and initializes it.</summary>
        public virtual Form LoadForm(string xmlString = null)
        {
            return Load(xmlString);
        }

        private Form Load(string xmlString)
        {
            XmlDocument document = new XmlDocument();
            if (xmlString == null) document.Load(FullPath(XmlPath));
            else document.LoadXml(xmlString);
            ReplacePartOfXml(ref document);

            string uid = null;
            foreach (XmlElement formElement in document.GetElementsByTagName("form").OfType<XmlElement>())
            {
                if (string.IsNullOrEmpty(FormTypeEx))
                {
                    FormTypeEx = formElement.GetAttribute("FormType");
                }
                int.TryParse(formElement.GetAttribute("height"), out originalXmlHeight);
                int.TryParse(formElement.GetAttribute("width"), out originalXmlWidth);
                uid = FormTypeEx + "_" + Interlocked.Increment(ref formCounter);
                formElement.SetAttribute("uid", uid);
                break;
            }
            string xml = document.OuterXml;
            application.LoadBatchActions(ref xml);
            Form form = application.Forms.Item(uid);
            InitializeForm(form);
            form.Visible = true;
            return form;
        }

        /// <summary>Loads the form as LoadForm does, for a caller that closes it when done.</summary>
        public Form LoadFormDisposable()
        {
            return LoadForm();
        }

        /// <summary>A path under the program's folder; both slash kinds are accepted.</summary>
        public static string FullPath(string relativePath)
        {
            string path = relativePath.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            if (Path.IsPathRooted(path))
            {
                // Under Mono the process's main module is the runtime, so a path that a caller builds
                // from its folder ("next to the running executable") is read from the program's folder.
                string host = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + Path.DirectorySeparatorChar;
                return !File.Exists(path) && path.StartsWith(host)
                    ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Substring(host.Length)) : path;
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Forms
{
    public abstract partial class AbstractFormInitializer
    {
        /// <summary>Set by an initializer that wants its form definition kept for later loads.</summary>
        protected bool StoreXMLFile { get; set; }

        /// <summary>
        /// True while a form is initialized from a kept definition instead of the XML file. This
        /// framework keeps none (every form is built from its XML file), so it stays false.
        /// </summary>
        protected bool LoadedFromDictionary { get; set; }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the height patch for forms the add-on builds in code. While it is on, such a form's height is
// taken to the client's font before the form is scaled as a whole; it is off unless turned on.
namespace CylaLia.Core.UI.Forms
{
    public abstract partial class AbstractFormInitializer
    {
        public static bool EnablePatchHeightScaler { get; set; }

        /// <summary>A height given for the standard font, at the client's font.</summary>
        public static int UpdateFormPatchHeightScale(int height)
        {
            return (int)System.Math.Round(height * ScalerCreatedForm.GetFontScale() * 0.6f);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Forms
{
    public abstract partial class AbstractFormInitializer
    {
        /// <summary>Per form type, the items that take the cursor when the form goes to add or find mode.</summary>
        public static Dictionary<string, FormVisualBehaviour> VisualBehaviour = new Dictionary<string, FormVisualBehaviour>();

        /// <summary>The form type of this initializer (its [LoadForm] form type), as the initializers read it.</summary>
        public string FormType
        {
            get { return FormTypeEx; }
        }

        /// <summary>Points the initializer at the form XML to load (relative to the program's folder).</summary>
        public void SetPathToFormXML(string xmlPath)
        {
            XmlPath = xmlPath;
        }

        /// <summary>The same form type, under the name some initializers read it by.</summary>
        protected string formTypeEx
        {
            get { return FormTypeEx; }
        }
    }

    /// <summary>The items of a form type that take the cursor in add mode and in find mode.</summary>
    public partial class FormVisualBehaviour
    {
        public string GoToAddModeItemUID { get; set; }

        public string GoToFindModeItemUID { get; set; }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Forms
{
    public abstract partial class AbstractFormInitializer
    {
        /// <summary>Translated form definitions already built: form type, then language, then the form's XML.</summary>
        public static Dictionary<string, Dictionary<string, string>> translations = new Dictionary<string, Dictionary<string, string>>();
    }
}
