// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the height patch for forms the add-on builds in code. While it is on, such a form's height is
// taken to the client's font before the form is scaled as a whole; it is off unless turned on.
using CylaLia.Core.UI.Tools;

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
