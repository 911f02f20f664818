/*
 * Holds the generated halves of the serial template form's Controls and DataSources partial
 * classes, which contain only parameterless constructors. EditorBrowsable(Never) hides both
 * classes from editor listings, and both also carry AutocompleteExcluded.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SerialTemplate {
    using CylaLia.Core.UI.Forms.Interfaces;
    using SAPbouiCOM;
    
    internal partial class SerialTemplateForm {
        
        [CylaLia.Core.UI.MetaData.AutocompleteExcluded]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal partial class Controls {
            
            public Controls() {
            }
        }
        
        [CylaLia.Core.UI.MetaData.AutocompleteExcluded]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal partial class DataSources {
            
            public DataSources() {
            }
        }
    }
}
