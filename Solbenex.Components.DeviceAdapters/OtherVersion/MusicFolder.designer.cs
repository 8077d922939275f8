namespace Solbenex.Components.DeviceAdapters {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MusicFolder : MediaFolder {
        
        private MusicSubfolder musicSubfolderField;
        
        private bool musicSubfolderFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MusicSubfolder MusicSubfolder {
            get {
                return this.musicSubfolderField;
            }
            set {
                this.musicSubfolderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MusicSubfolderSpecified {
            get {
                return this.musicSubfolderFieldSpecified;
            }
            set {
                this.musicSubfolderFieldSpecified = value;
            }
        }
    }
}
