namespace Solbenex.Components.DeviceAdapters {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ImageFolder : MediaFolder {
        
        private ImageSubfolder imageSubfolderField;
        
        private bool imageSubfolderFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ImageSubfolder ImageSubfolder {
            get {
                return this.imageSubfolderField;
            }
            set {
                this.imageSubfolderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ImageSubfolderSpecified {
            get {
                return this.imageSubfolderFieldSpecified;
            }
            set {
                this.imageSubfolderFieldSpecified = value;
            }
        }
    }
}
