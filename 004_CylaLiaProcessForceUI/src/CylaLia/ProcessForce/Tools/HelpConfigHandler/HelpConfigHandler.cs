/*
 * Holds the current form type and item unique id in static state and resolves a help file path
 * from them through a help configuration document. Callers set FormType, and optionally
 * ItemUniqueId, and then call GetHelpFilePath. Dispose resets both values to empty. The lookup
 * tries the exact item first, then the form-wide "*" entry, and returns an empty string when
 * nothing matches or anything throws.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.HelpConfig;

namespace CylaLia.ProcessForce.Tools.HelpConfigHandler
{
    public static class HelpConfigHandler
    {
        /// <summary>
        /// Wildcard item id that selects the fallback record covering every item of a form type.
        /// </summary>
        public const string AllItems = "*";
        private static string formType;
        public static string FormType
        {
            get
            {
                return formType;
            }
            set
            {
                formType = value;
            }
        }

        private static string itemUniqueId;
        public static string ItemUniqueId
        {
            get
            {
                return itemUniqueId;
            }
            set
            {
                itemUniqueId = value;
            }
        }

        static HelpConfigHandler()
        {
            formType = string.Empty;
            itemUniqueId = string.Empty;
        }

        public static void Dispose()
        {
            formType = string.Empty;
            itemUniqueId = string.Empty;
        }

        /// <summary>
        /// With FormType "A" and ItemUniqueId "7", a record for ("A","7") wins, and ("A","*") is
        /// used only if that lookup fails. With an empty ItemUniqueId, only ("A","*") is tried. An
        /// empty FormType returns empty without creating a document.
        /// </summary>
        public static string GetHelpFilePath()
        {
            string helpFilePath = null;
            try
            {

                if (string.IsNullOrEmpty(formType))
                {                    
                    helpFilePath = string.Empty;
                }
                else
                {
                    IHelpConfig helpDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.HelpConfigType) as IHelpConfig;
                    if (!string.IsNullOrEmpty(itemUniqueId))
                    {
                        if (helpDocument.GetByFormTypeItemUid(formType, itemUniqueId))
                        {
                            helpFilePath = helpDocument.U_HelpFilePath;
                        }
                        else if (helpDocument.GetByFormTypeItemUid(formType, AllItems))
                        {
                            helpFilePath = helpDocument.U_HelpFilePath;
                        }
                        else
                        {
                            helpFilePath = string.Empty;
                        }
                    }
                    else if (helpDocument.GetByFormTypeItemUid(formType, AllItems))
                    {
                        helpFilePath = helpDocument.U_HelpFilePath;
                    }
                    else
                    {
                        helpFilePath = string.Empty;
                    }
                }                
            }
            catch (System.Exception)
            {
                // Any failure while creating or querying the document is reported as no help file.
                // This includes a null result from the as-cast, which throws on first use.
                helpFilePath = string.Empty;                
            }
            return helpFilePath;
        }
    }
}
