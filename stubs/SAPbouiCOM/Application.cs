// Stand-in for the ERP client's UI API (SAPbouiCOM): the client application an add-on is attached to.
// It raises the client's events (item, menu, form data, right click, application) and prints what the
// user would see (status bar, message boxes) on standard output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    public delegate void ItemEventHandler(string FormUID, ref ItemEvent pVal, out bool BubbleEvent);
    public delegate void MenuEventHandler(ref MenuEvent pVal, out bool BubbleEvent);
    public delegate void FormDataEventHandler(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
    public delegate void RightClickEventHandler(ref ContextMenuInfo eventInfo, out bool BubbleEvent);
    public delegate void AppEventHandler(BoAppEventTypes EventType);
    public delegate void LayoutKeyEventHandler(ref LayoutKeyInfo eventInfo, out bool BubbleEvent);
    public delegate void StatusBarEventHandler(string Text, BoStatusBarMessageType MessageType);

    public partial class Application : IApplication
    {
        private readonly StatusBar statusBar = new StatusBar();
        private readonly Menus menus;
        private readonly Forms forms;
        private readonly Company company;

        internal Application(string connectionString)
        {
            ConnectionString = connectionString;
            menus = new Menus(this);
            forms = new Forms(this);
            company = new Company();
            Language = BoLanguages.ln_English;
            ClientType = BoClientType.ct_Desktop;
            FontHeight = 10;
            MetadataAutoRefresh = true;
            statusBar.Application = this;
            ClientMenus.Build(this);
            // The client's main window: the active form when no other form is open.
            var main = forms.Create(Forms.MainMenuUid, Forms.MainMenuUid);
            main.Title = "Main Menu";
            main.Loaded = true;
            forms.Active = main;
        }

        internal string ConnectionString { get; }

        public event ItemEventHandler ItemEvent;
        public event MenuEventHandler MenuEvent;
        public event FormDataEventHandler FormDataEvent;
        public event RightClickEventHandler RightClickEvent;
        public event AppEventHandler AppEvent;
        public event LayoutKeyEventHandler LayoutKeyEvent;
        public event StatusBarEventHandler StatusBarEvent;

        public StatusBar StatusBar => statusBar;
        public Menus Menus => menus;
        public Forms Forms => forms;
        public Company Company => company;
        public BoLanguages Language { get; set; }
        public BoClientType ClientType { get; set; }
        public int FontHeight { get; set; }
        public bool MetadataAutoRefresh { get; set; }

        /// <summary>Prints the message box and waits for the user's answer (see the stand-in's <c>answer</c> command); returns the button number, 1 to 3.</summary>
        public int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "")
        {
            return Client.MessageBox(Text ?? string.Empty, DefaultBtn, Btn1Caption, Btn2Caption, Btn3Caption);
        }

        public void SetStatusBarMessage(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, bool IsError = true)
        {
            statusBar.SetText(Text, Seconds, IsError ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_Warning);
        }

        // dynamic, as the client's interop types give a VARIANT to the add-on (it assigns the result without a cast).
        public dynamic CreateObject(BoCreatableObjectType Object)
        {
            switch (Object)
            {
                case BoCreatableObjectType.cot_FormCreationParams: return new FormCreationParams();
                case BoCreatableObjectType.cot_MenuCreationParams: return new MenuCreationParams();
                case BoCreatableObjectType.cot_ChooseFromListCreationParams: return new ChooseFromListCreationParams();
                case BoCreatableObjectType.cot_Conditions: return new Conditions();
            }
            throw new ArgumentOutOfRangeException(nameof(Object));
        }

        /// <summary>Runs a batch of actions in the client's XML form: forms, items, valid values, menus.</summary>
        public void LoadBatchActions(ref string XmlStr)
        {
            FormXml.LoadBatch(this, XmlStr);
        }

        /// <summary>Clicks a menu entry as the user would: menu events before and after, with the client's own action between.</summary>
        public void ActivateMenuItem(string MenuUID)
        {
            if (!Client.ClickMenu(this, MenuUID))
                throw new ComException("Menu - Not found: " + MenuUID);
        }

        /// <summary>Opens the client screen of a business object with the record whose key is Value (a draft: its document's
        /// screen holding the draft). For an object whose screen the stand-in lacks, it prints what would open and opens an
        /// empty form of that object, the active form.</summary>
        public Form OpenForm(BoFormObjectEnum FormType, string ObjectKey = "", string Value = "")
        {
            if (FormType == BoFormObjectEnum.fo_Drafts && ClientRecords.DraftScreen(Value) is ClientScreen document)
                return ClientRecords.OpenDraft(this, document, Value);
            if (ClientScreens.ByObject(((int)FormType).ToString()) is ClientScreen screen)
                return ClientScreens.Open(this, screen, Value);
            Client.Print("OPEN " + FormType + " " + Value + " (a client screen: the stand-in shows it empty)");
            var form = forms.Create(null, ((int)FormType).ToString());
            form.Title = FormType.ToString().Substring(3) + (string.IsNullOrEmpty(Value) ? string.Empty : " " + Value);
            forms.Show(form);
            return form;
        }

        /// <summary>Whether the client runs hosted (in a browser session): the stand-in runs on the desktop.</summary>
        public bool IsHostedEnvironment => false;

        /// <summary>The client's resources (screen titles).</summary>
        public ResourceData ResourceData { get; } = new ResourceData();

        /// <summary>Ctrl+Tab in a document's line opens the client's serial or batch numbers screen of its lines.</summary>
        public void SendKeys(string Keys)
        {
            if (Keys == "^{TAB}" && forms.Active is Form form) ClientNumbers.Open(this, form, false);
        }

        public void RemoveWindowsMessage(BoWindowsMessageType Msg, bool All = true)
        {
        }

        internal bool RaiseItemEvent(string formUid, ItemEvent pVal)
        {
            var handlers = ItemEvent;
            if (handlers == null) return true;
            bool bubbleAll = true;
            foreach (ItemEventHandler handler in handlers.GetInvocationList())
            {
                bool bubble = true;
                Client.Guard(() => handler(formUid, ref pVal, out bubble), "item event");
                bubbleAll &= bubble;
            }
            return bubbleAll;
        }

        internal bool RaiseMenuEvent(MenuEvent pVal)
        {
            var handlers = MenuEvent;
            if (handlers == null) return true;
            bool bubbleAll = true;
            foreach (MenuEventHandler handler in handlers.GetInvocationList())
            {
                bool bubble = true;
                Client.Guard(() => handler(ref pVal, out bubble), "menu event");
                bubbleAll &= bubble;
            }
            return bubbleAll;
        }

        internal bool RaiseFormDataEvent(BusinessObjectInfo info)
        {
            var handlers = FormDataEvent;
            if (handlers == null) return true;
            bool bubbleAll = true;
            foreach (FormDataEventHandler handler in handlers.GetInvocationList())
            {
                bool bubble = true;
                Client.Guard(() => handler(ref info, out bubble), "form data event");
                bubbleAll &= bubble;
            }
            return bubbleAll;
        }

        internal bool RaiseRightClickEvent(ContextMenuInfo info)
        {
            var handlers = RightClickEvent;
            if (handlers == null) return true;
            bool bubbleAll = true;
            foreach (RightClickEventHandler handler in handlers.GetInvocationList())
            {
                bool bubble = true;
                Client.Guard(() => handler(ref info, out bubble), "right click event");
                bubbleAll &= bubble;
            }
            return bubbleAll;
        }

        internal bool RaiseLayoutKeyEvent(LayoutKeyInfo info)
        {
            var handlers = LayoutKeyEvent;
            if (handlers == null) return true;
            bool bubbleAll = true;
            foreach (LayoutKeyEventHandler handler in handlers.GetInvocationList())
            {
                bool bubble = true;
                Client.Guard(() => handler(ref info, out bubble), "layout key event");
                bubbleAll &= bubble;
            }
            return bubbleAll;
        }

        internal void RaiseAppEvent(BoAppEventTypes type)
        {
            var handlers = AppEvent;
            if (handlers == null) return;
            foreach (AppEventHandler handler in handlers.GetInvocationList())
                Client.Guard(() => handler(type), "application event");
        }

        internal void RaiseStatusBarEvent(string text, BoStatusBarMessageType type)
        {
            StatusBarEvent?.Invoke(text, type);
        }
    }

    /// <summary>The client's resources: what it knows of its screens.</summary>
    public partial class ResourceData
    {
        /// <summary>A screen by form type: its title is that of an open form of the type, else the type.</summary>
        public FormInfo GetFormInfo(string FormType)
        {
            var open = Client.App?.Forms.All.LastOrDefault(f => f.TypeEx == FormType);
            return new FormInfo { Title = open?.Title ?? FormType };
        }
    }

    public partial class FormInfo
    {
        public string Title { get; internal set; }
    }

    /// <summary>The members of the client application that callers reach through the interface.</summary>
    public partial interface IApplication
    {
        int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "");
    }

    /// <summary>The client's company: hands out the DI API's company, connected to the same database
    /// (the one SBO_DI_CONNECTION names, as the client's own reads do).</summary>
    public partial class Company
    {
        private SAPbobsCOM.Company diCompany;
        private string diConnection;

        public object GetDICompany()
        {
            string s = Environment.GetEnvironmentVariable("SBO_DI_CONNECTION");
            if (diCompany == null || s != diConnection || !diCompany.Connected)
            {
                // The company of the database left gives its connection back.
                diCompany?.Disconnect();
                diCompany = Client.ConnectDiCompany();
                diConnection = s;
            }
            return diCompany;
        }

        /// <summary>The company database the client is logged on to.</summary>
        public string DatabaseName => ((SAPbobsCOM.Company)GetDICompany()).CompanyDB;

        public string UserName => ((SAPbobsCOM.Company)GetDICompany()).UserName;

        /// <summary>The installation number of the client: the stand-in client has no licensed installation.</summary>
        public string InstallationId => "STANDIN";

        /// <summary>The localization of the client installation (the stand-in's is international).</summary>
        public string Localization => "INT";
    }

    /// <summary>The error the client's objects throw (the COM error of the real client).</summary>
    internal partial class ComException : System.Runtime.InteropServices.COMException
    {
        public ComException(string message) : base(message, -7000)
        {
        }
    }
}
