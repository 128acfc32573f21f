/*
 * Follows a dot-separated path such as 'a.b' through a JSON object and returns the value found as
 * text, or an empty string on any missing property, empty segment or parse failure.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ServerSettingsTool
{
    public class JsonHelper
    {
        public static string GetProperty(string json, string propertyPath)
        {
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(propertyPath))
            {
                return string.Empty;
            }
            string[] propertyPathArr = propertyPath.Split('.');

            string jsonStr = json;

            for (int i = 0; i < propertyPathArr.Length; i++)
            {
                string propertyName = propertyPathArr[i];
                if (string.IsNullOrEmpty(propertyName))
                {
                    return string.Empty;
                }

                try
                {
                    // Each step re-parses the previous step's text: for {"a":{"b":5}} and path
                    // 'a.b', step one yields {"b":5} and step two yields 5, while a step landing
                    // on an array or plain value fails to parse and returns empty.
                    JObject jsonObject = JObject.Parse(jsonStr);
                    if (jsonObject[propertyName] == null)
                    {
                        return string.Empty;
                    }
                    jsonStr = jsonObject[propertyName].ToString();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }

            return jsonStr;
        }
    }
}
