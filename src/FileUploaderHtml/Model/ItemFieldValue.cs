/*
 * An ItemField that carries the field's value as a string; GetFormattedValue converts that string
 * back into a SharePoint value.
 */
using FileUploaderHtml.Helpers;
using Microsoft.SharePoint;
using System.Runtime.Serialization;

namespace FileUploaderHtml.Model
{
    [DataContract]
    public class ItemFieldValue : ItemField
    {

        public ItemFieldValue(SPField f, object value)
            : base(f)
        {
            Validation.ArgumentNotNull(value, "value");
            Value = value.ToString();
        }

        [DataMember(Name = "value")]
        public string Value { get; set; }

        /// <summary>
        /// Chooses a conversion by Type. The two invalid-lookup type names, which
        /// ItemFieldsValues.AddInvalidFieldValue assigns, parse the string as a single or multiple
        /// lookup value. "DateTime" goes through Validation.ParseDate. Any other type returns the
        /// string unchanged.
        /// </summary>
        public object GetFormattedValue()
        {
            object result = null;
            switch (Type)
            {
                case Constants.InvalidLookupFieldType:
                    result = new SPFieldLookupValue(Value);

                    break;
                case Constants.InvalidMultiLookupFieldType:
                    result = new SPFieldLookupValueCollection(Value);

                    break;
                case "DateTime":
                    result = Validation.ParseDate(Value);

                    break;
                default:
                    result = Value;
                    break;
            }
            return result;
        }
    }
}
