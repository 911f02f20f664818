// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Forms
{
    public abstract partial class AbstractFormInitializer
    {
        /// <summary>The form type of this initializer (its [LoadForm] form type), as the initializers read it.</summary>
        public string FormType
        {
            get { return FormTypeEx; }
        }

        /// <summary>The same form type, under the name some initializers read it by.</summary>
        protected string formTypeEx
        {
            get { return FormTypeEx; }
        }
    }
}
