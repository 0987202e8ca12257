/*
 * Validates a field through the base BusinessRule: Test reads the value with GetValue and passes
 * for null, empty, or any tag that CultureInfo resolves as an IETF language tag.
 */
using System;
using System.Globalization;

namespace Evtenia.Management.BusinessRules
{
    public sealed class CultureNameMustBeValid : BusinessRule
    {
        private new const int ID = 0;
        
        public CultureNameMustBeValid(string fieldName, Object holder,
            ValueGetter valueGetter)
            : base(ID, fieldName, holder, valueGetter)
        {
        }

        protected override bool Test()
        {
            string culture = (string) GetValue();

            // An unset culture is accepted, so this rule only rejects a tag that is supplied but
            // not recognised.
            if (string.IsNullOrEmpty(culture))
                return true;

            CultureInfo newCulture = null;

            try
            {
                newCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(culture);
            }
            catch (ArgumentException) 
            {
                return false;
            }


            return (newCulture != null);
        }
    }
}
