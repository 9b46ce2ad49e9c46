/*
 * One file entry of a package as read from JSON: locator, type, name and status, with both enums
 * read leniently. FileSize and CheckSum are read but never written. IsMainPart marks the part
 * description file, Validate checks the fields every item needs, and TypeText gives a display
 * label.
 */
using Quadato.IxmeZo.EDPCloud.Converters;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.EDPCloud.Model
{
    public class Item : IItem
    {
        private const string _mainPartName = "partxml";

        public Item()
        {
            Locator = string.Empty;
            Type = FileType.Undefined;
            Status = Status.Undefined;
            FileSize = 0;
            CheckSum = string.Empty;
        }

        [JsonProperty(PropertyName = "locator")]
        public string Locator { get; set; }

        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(DefaultValuesStringEnumConverter))]
        public FileType Type { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Json.NET's ShouldSerialize convention: returning false keeps FileSize out of output
        /// while still letting it be read under its own name.
        /// </summary>
        public bool ShouldSerializeFileSize()
        {
            return false;
        }

        public int FileSize { get; set; }

        public bool ShouldSerializeCheckSum()
        {
            return false;
        }

        public string CheckSum { get; set; }

        [JsonProperty(PropertyName = "status")]
        [JsonConverter(typeof(DefaultValuesStringEnumConverter))]
        public Status Status { get; set; }

        [JsonIgnore]
        public bool IsMainPart
        {
            // Both tests are exact: type "partxml" with name "partxml" is the main part, while the
            // same type named "PartXml" or "part.xml" is not.
            get { return Type == FileType.PartXml && Name == _mainPartName; }
        }

        /// <summary>
        /// Reports only the first failure: an empty locator is returned before the type is looked
        /// at, e.g. Locator "" with Type Undefined yields just the locator error.
        /// </summary>
        public Result Validate()
        {
            var result = new Result();
            if (string.IsNullOrEmpty(Locator))
            {
                return result.AddErrorMessage(Resources.IDS_ERR_EMPTY_LOCATOR);
            }

            if (Type == FileType.Undefined)
            {
                return result.AddErrorMessage(Resources.IDS_ERR_CANNOT_PARSE_FILE_TYPE);
            }

            return result;
        }

        [JsonIgnore]
        public string TypeText
        {
            get
            {
                switch (Type)
                {
                    case FileType.PartXml:
                        return Resources.IDS_PARTXML_IMPORT_TEXT;

                    case FileType.Picture:
                        return Resources.IDS_PICTURE_IMPORT_TEXT;

                    case FileType.Macro:
                        return Resources.IDS_MACRO_IMPORT_TEXT;

                    case FileType.Project:
                        return Resources.IDS_PROJECT_IMPORT_TEXT;

                    case FileType.Macro3D:
                        return Resources.IDS_MACRO3D_IMPORT_TEXT;

                    case FileType.Contour:
                        return Resources.IDS_CONTOUR_IMPORT_TEXT;

                    case FileType.GMacro:
                        return Resources.IDS_GRAPHICMACRO_IMPORT_TEXT;

                    case FileType.Document:
                        return Resources.IDS_DOCUMENT_IMPORT_TEXT;

                    // Undefined and Edz both land here and get this unlocalized text.
                    default:
                        return "Undefined";
                }
            }
        }
    }
}
