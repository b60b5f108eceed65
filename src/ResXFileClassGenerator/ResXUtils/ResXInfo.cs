/*
 * Holds one named resource: its kind, its primary-language default value and a list of language
 * values filled in order of addition. The reader builds it from the primary file and appends
 * values from each alternative file, and the generator walks those values by index to emit its
 * lookup code.
 */
using System;
using System.Collections.Generic;

namespace System.Resources
{
    public class ResXInfo
    {
        private DataType _valueType;
        private Object _defaultValue;

        /// <summary>
        /// Stays null until the first AddLanguageValue, so CountLanguages returns 0 for resources
        /// with no translations.
        /// </summary>
        private List<LanguageValue> _languageValues = null;

        public ResXInfo(DataType valueType, Object defaultValue)
        {
            _valueType = valueType;
            _defaultValue = defaultValue;
        }

        public int CountLanguages
        {
            get
            {
                if (_languageValues == null)
                    return 0;

                return _languageValues.Count;
            }
        }

        public DataType ValueType
        {
            get { return _valueType; }
        }

        /// <summary>
        /// A repeated tag is not rejected: both entries are kept in order, and the generated getter
        /// returns the first match.
        /// </summary>
        public void AddLanguageValue(String ietfLanguageTag, Object value)
        {
            if (_languageValues == null)
                _languageValues = new List<LanguageValue>();

            _languageValues.Add(new LanguageValue(ietfLanguageTag, value));
        }

        /// <summary>
        /// Throws a NullReferenceException before any value is added, so callers keep index below
        /// CountLanguages, as Generate does.
        /// </summary>
        public LanguageValue GetLanguageValue(int index)
        {
            if (index < 0 || index >= _languageValues.Count)
                throw new ArgumentOutOfRangeException("index");

            return _languageValues[index];
        }

        public Object DefaultValue
        {
            get { return _defaultValue; }
        }

        public enum DataType
        {
            String,
            BitmapBase64
        };

        public class LanguageValue
        {
            public LanguageValue(String ietfLanguageTag, Object value)
            {
                IetfLanguageTag = ietfLanguageTag;
                Value = value;
            }

            public string IetfLanguageTag;

            public Object Value;
        }
    }
}
