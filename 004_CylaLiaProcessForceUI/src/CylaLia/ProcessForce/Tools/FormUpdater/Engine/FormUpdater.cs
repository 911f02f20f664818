/*
 * Applies XML form definitions to open SAP Business One UI forms through the application's
 * batch-action loader. The UpdateForm variants check that the form's TypeEx matches, freeze the
 * form, set the definition's uid and FormType to the live form, and load it. On any failure they
 * show a status-bar error and close the form. UpdateFormEx first tries a translated definition for
 * the current UI language, cached per form type and language in the shared
 * AbstractFormInitializer.translations dictionary. GetInternalXml separately pulls elements by Uid
 * out of a form XML file.
 */
#region using directives

using System;

using SAPbouiCOM;

using CylaLia.Core.UI.Tools;

using CylaLia.Core.Connection;

using System.Xml.Linq;

using System.Linq;
using System.Text;
using CylaLia.Core.Translations;
using System.Xml;

using CylaLia.Core.UI.Forms;

using System.Collections.Generic;

#endregion using directives

namespace CylaLia.ProcessForce.Tools.FormUpdater.Engine
{
 internal class  FormUpdater
  {

        /// <summary>
        /// Collects every element at any depth whose Uid attribute is in uids, one per line in
        /// document order. Elements without a Uid cast to null and are skipped. A match nested
        /// inside another match appears twice.
        /// </summary>
        public static string GetInternalXml(string[] uids, string formxlmpath)
        {
            var stringBuilder = new StringBuilder();
            var elements =
                XDocument.Load(formxlmpath)
                    .Descendants()
                    .Where(p => uids.Contains((string)p.Attribute(@"Uid")));

            foreach (var item in elements)
            {
                stringBuilder.AppendLine(item.ToString());
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns the same form object after success, a type mismatch or a failure (when it has
        /// been closed). Null comes back only for an empty formTypeEx or xmlPath. With leaveFreexed
        /// true, a loaded form stays frozen and the caller must unfreeze it.
        /// </summary>
        public static SAPbouiCOM.Form UpdateForm(SAPbouiCOM.Form form, string formTypeEx, string xmlPath, bool leaveFreexed = false)
        {
            if (string.IsNullOrEmpty(formTypeEx) || string.IsNullOrEmpty(xmlPath))
            {
                return null;
            }

            bool freezed = true;
            try
            {
                // A form of another type is neither frozen nor loaded, yet the finally block still
                // calls Freeze(false).
                if (form.TypeEx == formTypeEx)
                {
                    form.Freeze(true);
                    if (LoadXmlDefinition(form.UniqueID, formTypeEx, xmlPath) == false)
                    {
                        throw new Exception("The XML definition could not be loaded.");
                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage($"DORBEFEN_FormUpdater_XmlLoadError", form.UniqueID, formTypeEx, ex.Message);
                // Cleared so the finally block does not unfreeze a form that has just been closed.
                freezed = false;
                form.Close();
            }
            finally
            {
                if (freezed && !leaveFreexed)
                    form.Freeze(false);
            }
            return form;
        }

        

        /// <summary>
        /// Reports true on a load or a type mismatch and false on empty arguments or a failure. A
        /// three-argument call binds here, because C# prefers the candidate that needs no optional
        /// default. The Form-returning overload is reached only when leaveFreexed is passed.
        /// </summary>
        public static bool UpdateForm(SAPbouiCOM.Form form, string formTypeEx, string xmlPath)
        {
            if (string.IsNullOrEmpty(formTypeEx) || string.IsNullOrEmpty(xmlPath))
            {
                return false;
            }

            bool freezed = true;
            try
            {
                if (form.TypeEx == formTypeEx)
                {
                    form.Freeze(true);
                    if (LoadXmlDefinition(form.UniqueID, formTypeEx, xmlPath) == false)
                    {
                        throw new Exception("The XML definition could not be loaded.");
                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage($"DORBEFEN_FormUpdater_XmlLoadError", form.UniqueID, formTypeEx, ex.Message);
                freezed = false;
                form.Close();
            }
            finally
            {
                if (freezed)
                    form.Freeze(false);
            }

            return freezed;
        }
        
        /// <summary>
        /// OrginalUIDInTranslationFile identifies the form in the translation source, while
        /// formTypeEx becomes the loaded form's type and the cache key.
        /// </summary>
        public static bool UpdateFormEx(SAPbouiCOM.Form form, string formTypeEx, string xmlPath, string OrginalUIDInTranslationFile)
        {
            if (string.IsNullOrEmpty(formTypeEx) || string.IsNullOrEmpty(xmlPath))
            {
                return false;
            }

            bool freezed = true;
            try
            {
                if (form.TypeEx == formTypeEx)
                {
                    form.Freeze(true);
                    if (LoadXmlDefinitionEx(form.UniqueID, formTypeEx, xmlPath, OrginalUIDInTranslationFile) == false)
                    {
                        throw new Exception("The XML definition could not be loaded.");
                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage($"DORBEFEN_FormUpdater_XmlLoadError", form.UniqueID, formTypeEx, ex.Message);
                freezed = false;
                form.Close();
            }
            finally
            {
                if (freezed)
                    form.Freeze(false);

                
            }

            return freezed;
        }

        private static bool LoadXmlDefinitionEx(string formUid, string formTypeEx, string xmlPath, string orginalUID)
        {
            try
            {
                var language = ConnectionHolder.Application.Language.ToString();
                string Form = string.Empty;

                // Whatever GetTranslatedForm returns, even an empty string, is cached, so the same
                // type and language pair never queries translations again.
                if (AbstractFormInitializer.translations.ContainsKey(formTypeEx))
                {
                    if (AbstractFormInitializer.translations[formTypeEx].ContainsKey(language))
                    {
                        Form = AbstractFormInitializer.translations[formTypeEx][language];
                    }
                    else
                    {
                        Form = Translation.GetTranslatedForm(ConnectionHolder.Application.Language.ToString(), orginalUID, true, "");
                        AbstractFormInitializer.translations[formTypeEx].Add(language, Form);
                    }

                }
                else
                {
                    Form = Translation.GetTranslatedForm(ConnectionHolder.Application.Language.ToString(), orginalUID, true, "");
                    AbstractFormInitializer.translations.Add(formTypeEx, new Dictionary<string, string>());
                    AbstractFormInitializer.translations[formTypeEx].Add(language, Form);
                }

                string uidXpath = @"Application/forms/action/form/@uid";
                string formTypeXpath = @"Application/forms/action/form/@FormType";

                XmlDocument doc = new XmlDocument();

                // No translation is available, so this falls back to the definition file under the
                // current working directory.
                if(string.IsNullOrEmpty(Form))
                {
                    doc.Load(System.Environment.CurrentDirectory + @"\" + xmlPath);
                }
                else
                {
                    doc.LoadXml(Form);
                }

                    // Points the first action form at the live form. If either attribute is
                    // missing, the null node throws, and the caller turns that into an error and a
                    // closed form.
                    doc.SelectSingleNode(uidXpath).InnerText = formUid;
                doc.SelectSingleNode(formTypeXpath).InnerText = formTypeEx;
                string xml = doc.InnerXml;

                // The font scale is multiplied by 0.6 first; for example, 1.5 becomes 0.9.
                xml = ScalerCreatedForm.UpdateFormScale(xml, ScalerCreatedForm.GetFontScale() * 0.6f);

                ConnectionHolder.Application.LoadBatchActions(ref xml);

                return true;
            }
            catch(Exception ex)
            {
                // Every failure reaches the caller as an exception, so the method only ever
                // returns true.
                throw ex;
            }
        }

        /// <summary>
        /// Untranslated counterpart of LoadXmlDefinitionEx: it always reads the file and skips font
        /// rescaling.
        /// </summary>
        private static bool LoadXmlDefinition(string formUid, string formTypeEx, string xmlPath)
        {
            try
            {
                string uidXpath = @"Application/forms/action/form/@uid";
                string formTypeXpath = @"Application/forms/action/form/@FormType";

                XmlDocument doc = new XmlDocument();
                doc.Load(System.Environment.CurrentDirectory + @"\" + xmlPath);

                doc.SelectSingleNode(uidXpath).InnerText = formUid;
                doc.SelectSingleNode(formTypeXpath).InnerText = formTypeEx;
                string xml = doc.InnerXml;

                ConnectionHolder.Application.LoadBatchActions(ref xml);

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
