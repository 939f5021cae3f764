/*
 * Content type holding the translation addon's settings: three XML texts edited as textareas in
 * the Workspace settings group, plus a hidden content area and reference list. It implements
 * IContent with plain auto-properties and keeps property values in an in-memory
 * PropertyDataCollection that Property and Properties both return.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Garveno.Translate
{
    [AdministrationSettings(GroupName = "Garveno", Order = 1000, Visible = true)]
    [ContentType(Description = "Settings for the Garveno translation addon")]
    public class Workspace : IContent
    {
        // Name of the content container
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

        public PropertyDataCollection Property
        {
            get { return _properties; }
        }

        public PropertyDataCollection Properties
        {
            get { return _properties; }
        }

        public bool IsNull
        {
            get { return _properties.Count == 0; }
        }

        /// <summary>
        /// Created once per instance, so both accessors share it, and IsNull stays true until a
        /// property is added.
        /// </summary>
        readonly PropertyDataCollection _properties = new PropertyDataCollection();

        [UIHint("textarea")]
        [Display(Name = "Target XML",
            Description = "Contents of target.xml",
            GroupName = "Workspace settings",
            Order = 10)]
        public virtual string TargetXML { get; set; }

        [UIHint("textarea")]
        [Display(Name = "Source XML",
             Description = "Contents of system.xml",
             GroupName = "Workspace settings",
             Order = 20)]
        public virtual string SourceXML { get; set; }

        /// <summary>
        /// Shares Order 20 with Source XML, so the attribute does not fix which of the two appears
        /// first.
        /// </summary>
        [UIHint("textarea")]
        [Display(Name = "Language Mapping XML",
            Description = "Mapping between EPiServer and ClayTablet",
            GroupName = "Workspace settings",
            Order = 20)]
        public virtual string LanguageMappingXML { get; set; }
    }
}
