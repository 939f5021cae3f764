// Stand-in for the EPiServer CMS host (not the real product): EPiServer.PlugIn attributes.
using System;

namespace EPiServer.PlugIn
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ScheduledPlugInAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PropertyDefinitionTypePlugInAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }
}
