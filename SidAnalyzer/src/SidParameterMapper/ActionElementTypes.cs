using System;
using System.Xml.Serialization;

namespace Obtanix.SidParameterMapper
{
    /// <summary>
    /// The XmlEnum names are what appear in serialized map files, so renaming a member does not
    /// change the file format.
    /// </summary>
    [Serializable]
    public enum ActionElementTypes
    {
        /// <summary>
        /// No assignment type set
        /// </summary>
        /// <value>TypeNotSet</value>
        [XmlEnum("TypeNotSet")]
        TypeNotSet,

        /// <summary>
        /// Used on Assignment which are a constant
        /// </summary>
        /// <value>Constant</value>
        [XmlEnum("Constant")]
        Constant,

        /// <summary>
        /// Used on Assignment which are a destination parameter and an
        /// expression on source parameters.
        /// </summary>
        /// <value>Expression</value>
        [XmlEnum("Expression")]
        Expression,

        /// <summary>
        /// A function which takes the destination parameter and searches the source
        /// parameter list for an input parameter with the same enumeration that is a part
        /// of that enumeration group, and takes on that parameter enumeration text and parameter
        /// value.  If not found, this Assignment bails.
        /// </summary>
        /// <value>MapValues</value>
        [XmlEnum("MapValue")]
        MapValue,

        /// <summary>
        /// A function which takes the destination parameter and searches the source
        /// parameter list for an input parameter with the same enumeration that is a part
        /// of the groupSid, and takes the index of that element to lookup a new enumeration
        /// based on the index from the destination list documentSid.  The source parameter 
        /// still provides the parameter value but the enumerated text is now the one from
        /// the destination groupSid.
        /// If not found, this Assignment bails.
        /// </summary>
        /// <value>MapEnumeration</value>
        [XmlEnum("MapEnumeration")]
        MapEnumeration,
    }
}
