// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the menu
// configurator. The add-on's menu entries come from its menu XML (UI/Menu/menu.xml, the client's batch
// XML for menus); a user's own arrangement (which entries show, under which client menu and at which
// position) is kept as a menu XML of its own (UI/Menu/Users/<user>.xml) holding the entries that show,
// which MenuManager loads in place of the add-on's menu XML for that user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Menu.MenuConfigurator
{
    /// <summary>A menu entry of the client that entries of the add-on can hang under, with its path of captions.</summary>
    public partial class SapBoMenuData
    {
        public string UniqueId { get; set; }

        public string Path { get; set; }
    }

    /// <summary>The client's menu popups (the entries that can hold others), each with its path.</summary>
    public partial class SapBoMenuExtractor
    {
        public SapBoMenuExtractor(SAPbouiCOM.Menus menus)
        {
            MenuData = new List<SapBoMenuData>();
            Collect(menus, string.Empty);
        }

        public List<SapBoMenuData> MenuData { get; private set; }

        private void Collect(SAPbouiCOM.Menus menus, string parentPath)
        {
            foreach (MenuItem item in menus)
            {
                if (item.Type != BoMenuType.mt_POPUP)
                    continue;
                string path = parentPath.Length == 0 ? item.String : parentPath + " > " + item.String;
                MenuData.Add(new SapBoMenuData { UniqueId = item.UID, Path = path });
                Collect(item.SubMenus, path);
            }
        }
    }

    /// <summary>An entry of the add-on's menu as a user has it: shown ("Y") or not, its parent and position.</summary>
    public partial class ProcessForceMenuData
    {
        public string UniqueId { get; set; }

        public string Description { get; set; }

        public string DisplayState { get; set; }

        public string FatherUniqueId { get; set; }

        public int Position { get; set; }

        internal string Type { get; set; }

        internal string Enabled { get; set; }

        internal string Checked { get; set; }
    }

    /// <summary>The add-on's menu entries as a user has them: the user's menu XML over the add-on's.</summary>
    public partial class ProcessForceMenuExtractor
    {
        /// <summary>The add-on's menu XML, relative to the program's folder.</summary>
        public const string DefaultMenuXmlFile = "UI/Menu/menu.xml";

        public ProcessForceMenuExtractor(string userLogin)
        {
            MenuData = Read(AbstractFormInitializer.FullPath(DefaultMenuXmlFile));
            string userFile = GetXmlFilePath(userLogin);
            if (File.Exists(userFile))
            {
                Dictionary<string, ProcessForceMenuData> own = Read(userFile).ToDictionary(m => m.UniqueId);
                foreach (ProcessForceMenuData menu in MenuData)
                {
                    ProcessForceMenuData mine;
                    if (own.TryGetValue(menu.UniqueId, out mine))
                    {
                        menu.FatherUniqueId = mine.FatherUniqueId;
                        menu.Position = mine.Position;
                        menu.DisplayState = "Y";
                    }
                    else
                    {
                        menu.DisplayState = "N";
                    }
                }
            }
        }

        public List<ProcessForceMenuData> MenuData { get; private set; }

        /// <summary>The user's own menu XML (whether or not it exists yet).</summary>
        public static string GetXmlFilePath(string userLogin)
        {
            string name = string.Concat((userLogin ?? string.Empty).Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            return AbstractFormInitializer.FullPath("UI/Menu/Users/" + name + ".xml");
        }

        internal static List<ProcessForceMenuData> Read(string file)
        {
            return XDocument.Load(file).Descendants().Where(e => e.Name.LocalName.Equals("Menu", StringComparison.OrdinalIgnoreCase))
                .Select(e => new ProcessForceMenuData
                {
                    UniqueId = Attr(e, "UniqueID"),
                    Description = Attr(e, "String"),
                    FatherUniqueId = Attr(e, "FatherUID"),
                    Position = int.TryParse(Attr(e, "Position"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int p) ? p : -1,
                    Type = Attr(e, "Type"),
                    Enabled = Attr(e, "Enabled"),
                    Checked = Attr(e, "Checked"),
                    DisplayState = "Y",
                })
                .Where(m => !string.IsNullOrEmpty(m.UniqueId))
                .ToList();
        }

        private static string Attr(XElement e, string name)
        {
            XAttribute a = e.Attributes().FirstOrDefault(x => x.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase));
            return a == null ? string.Empty : a.Value;
        }
    }

    /// <summary>Changes the entries from the configurator's table and writes the user's menu XML.</summary>
    public partial class ProcessForceMenuGenerator
    {
        private readonly List<ProcessForceMenuData> menuData;

        public ProcessForceMenuGenerator(List<ProcessForceMenuData> menuData)
        {
            this.menuData = menuData ?? new List<ProcessForceMenuData>();
        }

        /// <summary>
        /// Takes each row's shown state (pfmDspCol), parent (sapPthCol) and position (sapPosCol) for the entry
        /// of its id (pfmUidCol); true when any entry changed.
        /// </summary>
        public bool UpdateProcessForceMenuCollection(DataTable dataTable)
        {
            bool changed = false;
            for (int row = 0; row < dataTable.Rows.Count; row++)
            {
                string uid = Convert.ToString(dataTable.GetValue("pfmUidCol", row), CultureInfo.InvariantCulture);
                ProcessForceMenuData menu = menuData.FirstOrDefault(m => m.UniqueId == uid);
                if (menu == null)
                    continue;
                string display = Convert.ToString(dataTable.GetValue("pfmDspCol", row), CultureInfo.InvariantCulture);
                string father = Convert.ToString(dataTable.GetValue("sapPthCol", row), CultureInfo.InvariantCulture);
                int position = Convert.ToInt32(dataTable.GetValue("sapPosCol", row), CultureInfo.InvariantCulture);
                if (menu.DisplayState != display || menu.FatherUniqueId != father || menu.Position != position)
                {
                    menu.DisplayState = display;
                    menu.FatherUniqueId = father;
                    menu.Position = position;
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>Writes the shown entries as a menu XML (the client's batch XML for menus).</summary>
        public void SaveProcessForceMenuXmlDefinition(string filePath)
        {
            var shown = menuData.Where(m => m.DisplayState == "Y").Select(m => new XElement("Menu",
                new XAttribute("Checked", string.IsNullOrEmpty(m.Checked) ? "0" : m.Checked),
                new XAttribute("Enabled", string.IsNullOrEmpty(m.Enabled) ? "1" : m.Enabled),
                new XAttribute("FatherUID", m.FatherUniqueId ?? string.Empty),
                new XAttribute("Position", m.Position.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("String", m.Description ?? string.Empty),
                new XAttribute("Type", string.IsNullOrEmpty(m.Type) ? "0" : m.Type),
                new XAttribute("UniqueID", m.UniqueId)));
            var document = new XDocument(new XElement("Application", new XElement("Menus", new XElement("action", new XAttribute("type", "add"), shown))));
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            document.Save(filePath);
        }
    }
}
