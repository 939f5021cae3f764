/*
 * Registers two list property types, for project configurations and for analysis codes. Each type
 * parses every item string as JSON with Newtonsoft.Json. ParseToObject fills the current instance
 * through ParseToSelf and returns it, not a new instance.
 */
using EPiServer.Core;
using EPiServer.PlugIn;
using FenbeRio.EPiServer.Workspace.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Garveno.Translate
{
    [PropertyDefinitionTypePlugIn(DisplayName = "Project Configuration")]
    public class ProjectConfigurationListProperty : PropertyList<ProjectConfiguration>
    {
        /// <summary>
        /// Each item string must hold JSON for the item type, and malformed JSON throws from
        /// DeserializeObject.
        /// </summary>
        protected override ProjectConfiguration ParseItem(string value)
        {
            return JsonConvert.DeserializeObject<ProjectConfiguration>(value);
        }

        public override PropertyData ParseToObject(string value)
        {
            ParseToSelf(value);
            return this;
        }
    }

    [PropertyDefinitionTypePlugIn(DisplayName = "Analysis Code List")]
    public class AnalysisCodeListProperty : PropertyList<AnalysisCode>
    {
        protected override AnalysisCode ParseItem(string value)
        {
            return JsonConvert.DeserializeObject<AnalysisCode>(value);
        }

        public override PropertyData ParseToObject(string value)
        {
            ParseToSelf(value);
            return this;
        }
    }
}
