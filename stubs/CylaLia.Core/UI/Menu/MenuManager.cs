// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The add-on's menu entries, from its menu XML (the client's batch XML for menus, a path under the
// program's folder; the user's own when the menu configurator wrote one): creating a MenuManager
// (re)builds them under the root entry.
using System.IO;
using System.Xml;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Menu
{
    public partial class MenuManager
    {
        /// <param name="keepExisting">False: the root entry and what hangs under it are removed first, so the menus are built anew.</param>
        public MenuManager(string menuXmlFile, Application application, string rootMenuUID, bool keepExisting = false)
        {
            if (!keepExisting && application.Menus.Exists(rootMenuUID))
            {
                application.Menus.RemoveEx(rootMenuUID);
            }
            string file = AbstractFormInitializer.FullPath(menuXmlFile);
            // The add-on's menu as the logged-on user arranged it in the menu configurator, when he did.
            string userFile = MenuConfigurator.ProcessForceMenuExtractor.GetXmlFilePath(Connection.ConnectionHolder.Company?.UserName);
            if (menuXmlFile == MenuConfigurator.ProcessForceMenuExtractor.DefaultMenuXmlFile && File.Exists(userFile))
                file = userFile;
            XmlDocument document = new XmlDocument();
            document.Load(file);
            string xml = document.OuterXml;
            application.LoadBatchActions(ref xml);
        }
    }
}
