/*
 * Pulls every JSON object that has a given property name out of the report's
 * costCenterDistributionReport section. The objects come out as T. The constructor parses the text
 * and starts a depth-first walk. Each object that holds a property with the wanted name is
 * converted and added to ObjectList.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace PayrollApp.Core
{
    public class JsonToCostCenterDistributionReport<T>
    {
        /// <summary>
        /// Filled only during construction. ObjectList exposes this same list.
        /// </summary>
        private List<T> Fobjectlist;
        private string fPropertyName;
        public List<T> ObjectList
        {
            get
            {
                return Fobjectlist;
            }
        }
        /// <summary>
        /// JObject.Parse throws on invalid JSON or a non-object root. A missing
        /// costCenterDistributionReport key gives null, and the walk then throws.
        /// </summary>
        public JsonToCostCenterDistributionReport(string JsonDataStr, string PropertyName)
        {
            var JsonAsJObject = JObject.Parse(JsonDataStr);
            var jToken = JsonAsJObject["costCenterDistributionReport"];
            Fobjectlist = new List<T>();
            fPropertyName = PropertyName;
            CollectFields(jToken);


        }
        /// <summary>
        /// Values are walked before their own property is checked, so a match nested inside an
        /// object is added before the object holding it. Primitive values match no case and add
        /// nothing.
        /// </summary>
        private void CollectFields(JToken jToken)
        {

            switch (jToken.Type)
            {
                case JTokenType.Object:
                    foreach (JProperty jProperty in jToken.Children<JProperty>())
                        CollectFields(jProperty);
                    break;
                case JTokenType.Array:
                    foreach (var child in jToken.Children())
                        CollectFields(child);
                    break;
                case JTokenType.Property:
                    CollectFields(((JProperty)jToken).Value);
                    break;
            }

            // Conversion errors are passed on, so an object that does not fit T fails the whole
            // report rather than being left out of it.
            if (jToken.Type == JTokenType.Property)
            {
                // Parent of a property is the object containing it. With PropertyName "code",
                // [{"code":"A"}] adds one T built from {"code":"A"}.
                if ((jToken as JProperty).Name == fPropertyName)
                {
                    Fobjectlist.Add(jToken.Parent.ToObject<T>());
                }
            }
        }

    }

}
