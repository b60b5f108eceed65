using System;
using System.Collections.Generic;

namespace System.Resources
{
    public class ResXInfo
    {
        private DataType _valueType;
        private Object _defaultValue;

        private List<LanguageValue> _languageValueValues = null;

        public ResXInfo(DataType valueType, Object defaultValue)
        {
            _valueType = valueType;
            _defaultValue = defaultValue;
        }

        public int CountLanguages
        {
            get
            {
                if (_languageValueValues == null)
                    return 0;

                return _languageValueValues.Count;
            }
        }

        public DataType ValueType
        {
            get { return _valueType; }
        }

        public void AddLanguageValue(String ietfLanguageTag, Object value)
        {
            if (_languageValueValues == null)
                _languageValueValues = new List<LanguageValue>();

            _languageValueValues.Add(new LanguageValue(ietfLanguageTag, value));
        }

        public LanguageValue GetLanguageValue(int index)
        {
            if (index < 0 || index >= _languageValueValues.Count)
                throw new ArgumentOutOfRangeException("index");

            return _languageValueValues[index];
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
