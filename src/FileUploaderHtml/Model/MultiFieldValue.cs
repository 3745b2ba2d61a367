/*
 * A multi-valued field value held as a list of strings, together with the field's internal name
 * and type string. GetFormattedValue converts the list into the value SharePoint expects for that
 * type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FileUploaderHtml.Helpers;
using Microsoft.SharePoint;

namespace FileUploaderHtml.Model
{
    [DataContract]
    public class MultiFieldValue
    {
        private SPField f;
        internal MultiFieldValue(SPField f, List<string> values)
        {
            Validation.ArgumentNotNull(f, "Field");
            Validation.ArgumentNotNull(values, "values");

            Value = values;
            this.f = f;
            FieldInternalName = f.InternalName;
            Type = f.TypeAsString;
        }


        [DataMember(Name = "fieldInternalName")]
        public string FieldInternalName { get; set; }


        [DataMember(Name = "type")]
        public string Type { get; set; }


        [DataMember(Name = "value")]
        public List<string> Value { get; set; }

        /// <summary>
        /// For "LookupMulti", each string is a lookup item id: ["3","7"] becomes a lookup
        /// collection with ids 3 and 7 and empty text. For "UserMulti", each string becomes a user
        /// value with that LookupId. Any other type returns the list itself. A non-numeric entry
        /// makes int.Parse throw FormatException, and an empty list gives an empty collection.
        /// </summary>
        public object GetFormattedValue()
        {
            // По умолчанию массив, из которого потом в json малтиэлемент преобразуется
            object result = null;
            //Если пользователь сам список выбирает, то берем то, что выбрали
            if (Type == "LookupMulti")
            {
                SPFieldLookupValueCollection coll = new SPFieldLookupValueCollection();
                foreach (string v in Value)
                {
                    SPFieldLookupValue fdv = new SPFieldLookupValue(int.Parse(v),
                        string.Empty);
                    coll.Add(fdv);
                }
                result = coll;
            }
            //Если у нас колонка из группы пользователей, то так берем
            else
            {
                if (Type == "UserMulti")
                {
                    SPFieldUserValueCollection users = new SPFieldUserValueCollection();
                    foreach (string v in Value)
                    {
                        SPFieldUserValue fuv = new SPFieldUserValue();
                        fuv.LookupId = int.Parse(v);
                        users.Add(fuv);
                    }
                    result = users;
                }
                else
                {
                    result = Value;
                }
            }

            return result;
        }
    }
}
