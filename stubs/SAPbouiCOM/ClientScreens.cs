// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's own screens that the add-on extends, as a
// registry (form type, menu entry, title, business object, layout, tables). A screen's layout is a client
// batch XML file (ClientScreens/<Layout>.xml next to this assembly) with only the items the add-on names.
// A screen opens from its menu entry (and so from ActivateMenuItem), from Application.OpenForm and from a
// link arrow to its object, with the load events as any form; its records are read and written through the
// DI stand-in's object of that type (ClientRecords).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SAPbouiCOM
{
    /// <summary>A client screen: its form type, menu entry, title, object (the DI object type too), the element
    /// that names the key in the object key, the layout file, the header table and the line tables.</summary>
    internal sealed class ClientScreen
    {
        internal string Name;
        internal string FormType;
        internal string Menu;
        internal string Title;
        internal string ObjectType;
        internal string KeyName;
        internal string Layout;
        internal string Header;
        internal string[] Lines = new string[0];
        /// <summary>Whether the screen opens in find mode (master data), else in add mode.</summary>
        internal bool OpensInFind;
    }

    internal static class ClientScreens
    {
        internal static readonly List<ClientScreen> All = new List<ClientScreen>
        {
            new ClientScreen { Name = "ItemMasterData", FormType = "150", Menu = "3073", Title = "Item Master Data", ObjectType = "4", KeyName = "ItemCode", Header = "OITM", Lines = new[] { "ITM2" }, OpensInFind = true },
            new ClientScreen { Name = "Warehouses", FormType = "62", Menu = "11265", Title = "Warehouses - Setup", ObjectType = "64", KeyName = "WarehouseCode", Header = "OWHS" },
        };

        internal static ClientScreen ByMenu(string uid) => All.FirstOrDefault(s => s.Menu == uid);

        internal static ClientScreen ByObject(string objectType) => All.FirstOrDefault(s => s.ObjectType != null && s.ObjectType == objectType);

        /// <summary>The client screen a form is, when it is one bound to the screen's object.</summary>
        internal static ClientScreen Of(Form form) =>
            All.FirstOrDefault(s => s.FormType == form.TypeEx && s.ObjectType != null && s.ObjectType == form.BusinessObject?.Type);

        /// <summary>The screens' entries in the client's menu (an entry the client already lists takes the screen's title).</summary>
        internal static void Build(Application app, MenuItem modules)
        {
            foreach (var s in All)
            {
                if (app.Menus.Exists(s.Menu)) app.Menus.Item(s.Menu).String = s.Title;
                else modules.SubMenus.AddEx(new MenuCreationParams { UniqueID = s.Menu, String = s.Title, Type = BoMenuType.mt_STRING });
            }
        }

        /// <summary>Opens the screen from its layout (load events before and after); with a key, that record is loaded.</summary>
        internal static Form Open(Application app, ClientScreen s, string key = null)
        {
            var path = Path.Combine(Path.GetDirectoryName(typeof(ClientScreens).Assembly.Location), "ClientScreens", (s.Layout ?? s.Name) + ".xml");
            var root = XElement.Parse(File.ReadAllText(path));
            var x = root.Descendants("form").First();
            x.SetAttributeValue("FormType", s.FormType);
            x.SetAttributeValue("title", s.Title);
            x.SetAttributeValue("ObjectType", s.ObjectType);
            if (s.ObjectType != null)
                x.SetAttributeValue("mode", (int)(s.OpensInFind && string.IsNullOrEmpty(key) ? BoFormMode.fm_FIND_MODE : BoFormMode.fm_ADD_MODE));
            var form = FormXml.LoadForms(app, root.ToString(), null).FirstOrDefault();
            if (form != null && !form.Closed && s.ObjectType != null && !string.IsNullOrEmpty(key)) FormData.Load(form, key);
            return form;
        }
    }
}
