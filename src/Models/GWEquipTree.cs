/*
 * Model for serializing an equipment tree to and from XML. A root GWEquipTree holds
 * GWEquipTreeItem elements, and each item reuses the same element name for its children, so the
 * tree can nest to any depth. Every item field, including EquipNo and IsExpanded, is a string
 * attribute, so serialization does no type conversion.
 */
using System.Xml.Serialization;

namespace NorreLia.Net.Models
{
    [XmlRootAttribute("GWEquipTree", IsNullable = false)]
    [XmlInclude(typeof(GWEquipTree))]
    public class GWEquipTree
    {
        [XmlElement("GWEquipTreeItem", IsNullable = false)]
        public GWEquipTreeItem[] GWEquipTreeItems { get; set; }
    }
    [XmlRoot("GWEquipTreeItem", IsNullable = false)]
    [XmlInclude(typeof(GWEquipTreeItem))]
    public class GWEquipTreeItem
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("IsExpanded")]
        public string IsExpanded { get; set; }

        [XmlAttribute("Image")]
        public string Image { get; set; }

        [XmlAttribute("EquipNo")]
        public string EquipNo { get; set; }

        [XmlAttribute("EquipStateYcNo")]
        public string EquipStateYcNo { get; set; }

        [XmlAttribute("CeDianConfig")]
        public string CeDianConfig { get; set; }

        [XmlAttribute("ClickShowPage")]
        public string ClickShowPage { get; set; }

        /// <summary>
        /// When this array is null, no child elements are written, so a leaf item has attributes
        /// only.
        /// </summary>
        [XmlElement("GWEquipTreeItem", IsNullable = false)]
        public GWEquipTreeItem[] GWEquipTreeItems { get; set; }
    }
}
