using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obtanix.SidParameterMapper
{
    /// <summary>
    /// What a conversion does: take a constant, the source parameter's value, or its value mapped
    /// through the Mappings.
    /// </summary>
    [Serializable]
    public class ActionElement
    {
        [XmlAttribute]
        public ActionElementTypes Type;
        [XmlAttribute]
        public string ConstantValue;

        public ActionElement() { }
    }

    /// <summary>
    /// Where the default comes from: "Yes" takes the target definition's initial value, "No" takes
    /// OverrideValue.
    /// </summary>
    [Serializable]
    public class DefaultElement
    {
        [XmlAttribute]
        public string FromSid;
        [XmlAttribute]
        public string OverrideValue;

        public DefaultElement()
        {
            FromSid = "Yes";
        }
    }

    [Serializable]
    public class ConversionElements : List<ConversionElement>
    {
        public ConversionElements() { }
    }
}
