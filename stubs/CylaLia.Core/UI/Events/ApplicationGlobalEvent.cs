// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Base of the handler of the client's application events (shutdown, company, language, font,
// server termination); InitializeEvents hooks it to the client.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationGlobalEvent : ApplicationEventBase
    {
        protected ApplicationGlobalEvent(Application application) : base(application)
        {
        }

        public void InitializeEvents()
        {
            GetApplication().AppEvent += OnAppEvent;
        }

        private void OnAppEvent(BoAppEventTypes eventType)
        {
            switch (eventType)
            {
                case BoAppEventTypes.aet_ShutDown: OnShutDown(eventType); break;
                case BoAppEventTypes.aet_CompanyChanged: OnCompanyChange(eventType); break;
                case BoAppEventTypes.aet_LanguageChanged: OnLanguageChange(eventType); break;
                case BoAppEventTypes.aet_ServerTerminition: OnServerTerminition(eventType); break;
                case BoAppEventTypes.aet_FontChanged: OnFontChange(eventType); break;
            }
        }

        public virtual void OnShutDown(BoAppEventTypes EventType) { }
        public virtual void OnCompanyChange(BoAppEventTypes EventType) { }
        public virtual void OnLanguageChange(BoAppEventTypes EventType) { }
        public virtual void OnServerTerminition(BoAppEventTypes EventType) { }
        public virtual void OnFontChange(BoAppEventTypes EventType) { }
    }
}
