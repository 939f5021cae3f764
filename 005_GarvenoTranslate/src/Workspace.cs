/*
 * Defines the CMS content type that holds the addon's workspace settings. Editors see three
 * textarea fields in the Workspace settings group, for the target, source and language-mapping
 * XML. The Content area and the References list are hidden from the editing form by
 * ScaffoldColumn(false). Like the other content types here, it keeps an empty per-instance
 * property collection and reports IsNull while that collection stays empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.SpecializedProperties;

namespace Garveno.Translate {
    [ContentType(Description = "Settings for the Garveno translation addon"), AdministrationSettings(GroupName = "Garveno", Order = 1000, Visible = true)]
    public class Workspace : IContent {
        public string Name { get; set; }
        public ContentReference ContentLink { get; set; }
        public ContentReference ParentLink { get; set; }
        public Guid ContentGuid { get; set; }
        public int ContentTypeID { get; set; }
        public bool IsDeleted { get; set; }
        [ScaffoldColumn(false)]
        public virtual ContentArea Content { get; set; }
        [ScaffoldColumn(false)]
        public virtual List<ContentReference> References { get; set; }

        #region Implementation of IPropertyAccessor

        PropertyDataCollection _properties = new PropertyDataCollection();

        public PropertyDataCollection Property => _properties;
        public PropertyDataCollection Properties => _properties;
        public bool IsNull => _properties.Count == 0;

        #endregion

        [UIHint("textarea"), Display(Name = "Target XML", Description = "Contents of target.xml", GroupName = "Workspace settings", Order = 10)]
        public virtual string TargetXML { get; set; }
        [UIHint("textarea"), Display(Name = "Source XML", Description = "Contents of system.xml", GroupName = "Workspace settings", Order = 20)]
        public virtual string SourceXML { get; set; }

        [UIHint("textarea"), Display(Name = "Language Mapping XML", Description = "Mapping between EPiServer and ClayTablet", GroupName = "Workspace settings", Order = 20)]
        public virtual string LanguageMappingXML { get; set; }
    }
}
