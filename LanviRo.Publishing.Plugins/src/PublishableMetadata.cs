using System.Collections.Generic;

namespace LanviRo.Publishing.Plugins
{
    /// <summary>
    /// The kind of value a metadata field holds. Callers written against different versions use
    /// other spellings for the same kind; each spelling is an alias of one value.
    /// </summary>
    public enum MetadataType
    {
        Text,
        String = Text,
        Integer,
        Boolean
    }

    /// <summary>
    /// How a field is filled: Many is entered freely; One is picked from ListOptions; ZeroOrOne is
    /// picked from ListOptions or typed. Field and List are the other version's names for Many
    /// and One.
    /// </summary>
    public enum MetadataPrevalence
    {
        Many,
        Field = Many,
        One,
        List = One,
        ZeroOrOne
    }

    /// <summary>
    /// One metadata field a publishing service takes with each upload. Min and Max bound a text's
    /// length or an integer's value.
    /// </summary>
    public class PublishableMetadata
    {
        public PublishableMetadata(int id, string name, MetadataType metadataType, MetadataPrevalence metadataPrevalence,
            bool required, int min, int max, object defaultValue)
        {
            Id = id;
            Name = name;
            MetadataType = metadataType;
            MetadataPrevalence = metadataPrevalence;
            Required = required;
            Min = min;
            Max = max;
            DefaultValue = defaultValue;
            ListOptions = new List<object>();
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public MetadataType MetadataType { get; private set; }
        public MetadataPrevalence MetadataPrevalence { get; private set; }
        public bool Required { get; private set; }
        public int Min { get; private set; }
        public int Max { get; private set; }
        public object DefaultValue { get; private set; }

        /// <summary>
        /// The choices of a One or ZeroOrOne field.
        /// </summary>
        public IList<object> ListOptions { get; private set; }

        /// <summary>
        /// When set, each item's value starts as the item's name.
        /// </summary>
        public bool DefaultAsMediaName { get; set; }
    }
}
