using System;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Text;

namespace Solbenex.Components.DeviceAdapters {
    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class VideoCapabilities {
        
        private VideoEncoding[] encodingsField;

        private UIntRange widthsField;

        private UIntRange heightsField;

        private UIntRange bitratesField;

        private uint[] profilesField;

        private uint[] levelsField;

        private FloatRange frameRatesField;

        public VideoEncoding[] Encodings {
            get {
                return this.encodingsField;
            }
            set {
                this.encodingsField = value;
            }
        }

        public UIntRange Widths {
            get {
                return this.widthsField;
            }
            set {
                this.widthsField = value;
            }
        }

        public UIntRange Heights {
            get {
                return this.heightsField;
            }
            set {
                this.heightsField = value;
            }
        }

        public UIntRange Bitrates {
            get {
                return this.bitratesField;
            }
            set {
                this.bitratesField = value;
            }
        }
        
        [XmlArrayItemAttribute("Value", IsNullable=false)]
        public uint[] Profiles {
            get {
                return this.profilesField;
            }
            set {
                this.profilesField = value;
            }
        }
        
        [XmlArrayItemAttribute("Value", IsNullable=false)]
        public uint[] Levels {
            get {
                return this.levelsField;
            }
            set {
                this.levelsField = value;
            }
        }

        public FloatRange FrameRates {
            get {
                return this.frameRatesField;
            }
            set {
                this.frameRatesField = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class VideoDecoder {
        
        private FileFormat[] fileFormatsField;

        private VideoCapabilities videoField;

        private AudioCapabilities audioField;

        public FileFormat[] FileFormats {
            get {
                return this.fileFormatsField;
            }
            set {
                this.fileFormatsField = value;
            }
        }

        public VideoCapabilities Video {
            get {
                return this.videoField;
            }
            set {
                this.videoField = value;
            }
        }

        public AudioCapabilities Audio {
            get {
                return this.audioField;
            }
            set {
                this.audioField = value;
            }
        }

        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            if (FileFormats != null)
            {
                foreach (FileFormat fileFormat in FileFormats)
                {
                    str.Append(Enum.GetName(typeof(FileFormat), fileFormat));
                    str.Append(",");
                }
                str.RemoveTrailing();

                str.Append("/");
            }

            if (Video != null)
            {
                if (Video.Encodings != null)
                {
                    foreach (VideoEncoding videoEncoding in Video.Encodings)
                    {
                        str.Append(Enum.GetName(typeof(VideoEncoding), videoEncoding));
                        str.Append(",");
                    }
                    str.RemoveTrailing();

                    str.Append("/");
                }

                if (Video.Widths != null)
                {
                    str.AppendFormat("w:{0}-{1}/", Video.Widths.Min, Video.Widths.Max);
                }

                if (Video.Heights != null)
                {
                    str.AppendFormat("h:{0}-{1}/", Video.Heights.Min, Video.Heights.Max);
                }

                if (Video.Bitrates != null)
                {
                    str.AppendFormat("br:{0}-{1}/", Video.Bitrates.Min, Video.Bitrates.Max);
                }

            }

            str.RemoveTrailing();

            if (str.Length <= 0)
            {
                str.Append(_.EmptyValue);
            }

            return str.ToString();
        }
    }

    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class AudioCapabilities {
        
        private AudioEncoding[] encodingsField;

        private UIntRange bitratesField;

        private UIntRange sampleRatesField;

        private uint[] channelsField;

        public AudioEncoding[] Encodings {
            get {
                return this.encodingsField;
            }
            set {
                this.encodingsField = value;
            }
        }

        public UIntRange Bitrates {
            get {
                return this.bitratesField;
            }
            set {
                this.bitratesField = value;
            }
        }

        public UIntRange SampleRates {
            get {
                return this.sampleRatesField;
            }
            set {
                this.sampleRatesField = value;
            }
        }
        
        [XmlArrayItemAttribute("Value", IsNullable=false)]
        public uint[] Channels {
            get {
                return this.channelsField;
            }
            set {
                this.channelsField = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class AudioDecoder {
        
        private FileFormat[] fileFormatsField;

        private AudioCapabilities audioField;

        public FileFormat[] FileFormats {
            get {
                return this.fileFormatsField;
            }
            set {
                this.fileFormatsField = value;
            }
        }

        public AudioCapabilities Audio {
            get {
                return this.audioField;
            }
            set {
                this.audioField = value;
            }
        }

        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            if (FileFormats != null)
            {
                foreach (FileFormat fileFormat in FileFormats)
                {
                    str.Append(Enum.GetName(typeof(FileFormat), fileFormat));
                    str.Append(",");
                }
                str.RemoveTrailing();

                str.Append("/");
            }

            if (Audio != null)
            {
                if (Audio.Encodings != null)
                {
                    foreach (AudioEncoding audioEncoding in Audio.Encodings)
                    {
                        str.Append(Enum.GetName(typeof(AudioEncoding), audioEncoding));
                        str.Append(",");
                    }
                    str.RemoveTrailing();

                    str.Append("/");
                }

                if (Audio.Bitrates != null)
                {
                    str.AppendFormat("br:{0}-{1}/", Audio.Bitrates.Min, Audio.Bitrates.Max);
                }

                if (Audio.SampleRates != null)
                {
                    str.AppendFormat("sr:{0}-{1}/", Audio.SampleRates.Min, Audio.SampleRates.Max);
                }
            }

            str.RemoveTrailing();
            if (str.Length <= 0)
            {
                str.Append(_.EmptyValue);
            }

            return str.ToString();
        }
    }

    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlIncludeAttribute(typeof(ImageFolder))]
    [XmlIncludeAttribute(typeof(PlaylistFolder))]
    [XmlIncludeAttribute(typeof(MusicFolder))]
    public class MediaFolder {

        private string fileNameTemplateField;

        private uint minimumIndexField;

        private Boolean minimumIndexFieldSpecified;

        private uint maximumIndexField;

        private Boolean maximumIndexFieldSpecified;

        private Capitalization capitalizationField;

        private Boolean capitalizationFieldSpecified;

        private string valueField;
        
        [XmlAttribute]
        public string FileNameTemplate {
            get {
                return this.fileNameTemplateField;
            }
            set {
                this.fileNameTemplateField = value;
            }
        }
        
        [XmlAttribute]
        public uint MinimumIndex {
            get {
                return this.minimumIndexField;
            }
            set {
                this.minimumIndexField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public Boolean MinimumIndexSpecified {
            get {
                return this.minimumIndexFieldSpecified;
            }
            set {
                this.minimumIndexFieldSpecified = value;
            }
        }
        
        [XmlAttribute]
        public uint MaximumIndex {
            get {
                return this.maximumIndexField;
            }
            set {
                this.maximumIndexField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public Boolean MaximumIndexSpecified {
            get {
                return this.maximumIndexFieldSpecified;
            }
            set {
                this.maximumIndexFieldSpecified = value;
            }
        }
        
        [XmlAttribute]
        public Capitalization Capitalization {
            get {
                return this.capitalizationField;
            }
            set {
                this.capitalizationField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public Boolean CapitalizationSpecified {
            get {
                return this.capitalizationFieldSpecified;
            }
            set {
                this.capitalizationFieldSpecified = value;
            }
        }
        
        [XmlText()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class PlaylistFolder : MediaFolder {
        
        private PlaylistFileFormat fileFormatField;

        private Boolean fileFormatFieldSpecified;

        private Boolean relativeEntriesField;

        private Boolean relativeEntriesFieldSpecified;

        private ElementCase elementCaseField;

        private Boolean elementCaseFieldSpecified;
        
        [XmlAttribute]
        public PlaylistFileFormat FileFormat {
            get {
                return this.fileFormatField;
            }
            set {
                this.fileFormatField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public Boolean FileFormatSpecified {
            get {
                return this.fileFormatFieldSpecified;
            }
            set {
                this.fileFormatFieldSpecified = value;
            }
        }
        
        [XmlAttribute]
        public Boolean RelativeEntries {
            get {
                return this.relativeEntriesField;
            }
            set {
                this.relativeEntriesField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public Boolean RelativeEntriesSpecified {
            get {
                return this.relativeEntriesFieldSpecified;
            }
            set {
                this.relativeEntriesFieldSpecified = value;
            }
        }
        
        [XmlAttribute]
        public ElementCase ElementCase {
            get {
                return this.elementCaseField;
            }
            set {
                this.elementCaseField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public Boolean ElementCaseSpecified {
            get {
                return this.elementCaseFieldSpecified;
            }
            set {
                this.elementCaseFieldSpecified = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class ImageFolder : MediaFolder {
        
        private ImageSubfolder imageSubfolderField;

        private Boolean imageSubfolderFieldSpecified;
        
        [XmlAttribute]
        public ImageSubfolder ImageSubfolder {
            get {
                return this.imageSubfolderField;
            }
            set {
                this.imageSubfolderField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public Boolean ImageSubfolderSpecified {
            get {
                return this.imageSubfolderFieldSpecified;
            }
            set {
                this.imageSubfolderFieldSpecified = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class MusicFolder : MediaFolder {

        private MusicSubfolder musicSubfolderField;

        private Boolean musicSubfolderFieldSpecified;

        [XmlAttribute]
        public MusicSubfolder MusicSubfolder {
            get {
                return this.musicSubfolderField;
            }
            set {
                this.musicSubfolderField = value;
            }
        }

        [XmlIgnoreAttribute()]
        public Boolean MusicSubfolderSpecified {
            get {
                return this.musicSubfolderFieldSpecified;
            }
            set {
                this.musicSubfolderFieldSpecified = value;
            }
        }
    }
}
