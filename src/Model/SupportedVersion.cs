/*
 * An XML-serializable pair of strings, written as the attributes Number and Display.
 */
namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class SupportedVersion
    {
        [XmlAttribute]
        public string Number { get; set; }

        [XmlAttribute]
        public string Display { get; set; }
    }
}
