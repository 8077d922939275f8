namespace Solbenex.Components.DeviceAdapters {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PlaylistFolder : MediaFolder {
        
        private PlaylistFileFormat fileFormatField;
        
        private bool fileFormatFieldSpecified;
        
        private bool relativeEntriesField;
        
        private bool relativeEntriesFieldSpecified;
        
        private ElementCase elementCaseField;
        
        private bool elementCaseFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PlaylistFileFormat FileFormat {
            get {
                return this.fileFormatField;
            }
            set {
                this.fileFormatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FileFormatSpecified {
            get {
                return this.fileFormatFieldSpecified;
            }
            set {
                this.fileFormatFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool RelativeEntries {
            get {
                return this.relativeEntriesField;
            }
            set {
                this.relativeEntriesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RelativeEntriesSpecified {
            get {
                return this.relativeEntriesFieldSpecified;
            }
            set {
                this.relativeEntriesFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ElementCase ElementCase {
            get {
                return this.elementCaseField;
            }
            set {
                this.elementCaseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ElementCaseSpecified {
            get {
                return this.elementCaseFieldSpecified;
            }
            set {
                this.elementCaseFieldSpecified = value;
            }
        }
    }
}
