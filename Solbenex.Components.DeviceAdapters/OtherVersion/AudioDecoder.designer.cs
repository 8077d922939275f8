namespace Solbenex.Components.DeviceAdapters {
    using System;
    using System.Text;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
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
            StringBuilder sb = new StringBuilder();

            if (this.FileFormats != null)
            {
                foreach (FileFormat ff in FileFormats)
                {
                    sb.Append(Enum.GetName(typeof(FileFormat), ff));
                    sb.Append(",");
                }
                sb.RemoveTrailing();
                sb.Append("/");
            }

            if (this.Audio != null)
            {
                if (this.Audio.Encodings != null)
                {
                    foreach (AudioEncoding encoding in Audio.Encodings)
                    {
                        sb.Append(Enum.GetName(typeof(AudioEncoding), encoding));
                        sb.Append(",");
                    }
                    sb.RemoveTrailing();
                    sb.Append("/");
                }

                if (Audio.Bitrates != null)
                {
                    sb.AppendFormat("br:{0}-{1}/", Audio.Bitrates.Min, Audio.Bitrates.Max);
                }
                if (Audio.SampleRates != null)
                {
                    sb.AppendFormat("sr:{0}-{1}/", Audio.SampleRates.Min, Audio.SampleRates.Max);
                }
            }

            sb.RemoveTrailing();

            if (sb.Length <= 0)
            {
                sb.Append(Constants.EmptyValue);
            }

            return sb.ToString();
        }
    }
}
