/*
 * Typed attribute readers for XElement that return a caller-supplied default instead of throwing
 * when an attribute is absent or cannot be read as the wanted type.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Evtenia.Management.Protocol
{
    public static class ExtensionMethods
    {
        public static bool Attribute(this XElement element, XName name, bool defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            bool result = defaultValue;
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                // Matching is exact and case-sensitive: only "0", "false", "1" and "true" are
                // recognised, so "True" or "yes" returns the default.
                switch (attribute.Value)
                {
                    case "0":
                    case "false":
                        result = false;
                        break;
                    case "1":
                    case "true":
                        result = true;
                        break;
                }
            }
            return result;
        }

        public static int Attribute(this XElement element, XName name, int defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            int result = defaultValue;
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                // NumberStyles.None rejects signs, whitespace and separators, so "-5" or " 7"
                // falls back to the default, as does an out-of-range value. TryParse leaves 0 in
                // result on failure, which is why the default is restored.
                if (!int.TryParse(attribute.Value, NumberStyles.None, CultureInfo.InvariantCulture, out result))
                {
                    result = defaultValue;
                }
            }
            return result;
        }

        public static DateTime Attribute(this XElement element, XName name, DateTime defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            DateTime result = defaultValue;
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                // Parsing follows the current culture, so the same text may parse differently on
                // machines with other settings.
                if (!DateTime.TryParse(attribute.Value, out result))
                {
                    result = defaultValue;
                }
            }
            return result;
        }

        public static string Attribute(this XElement element, XName name, string defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            // Unlike the other overloads, an attribute present with an empty value returns an
            // empty string, not the default.
            string result = attribute == null ? null : attribute.Value;
            return result ?? defaultValue;
        }
    }
}
