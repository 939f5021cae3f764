/*
 * Registers a property type listed as a string list that behaves exactly like PropertyLongString.
 */
using EPiServer.Core;
using EPiServer.PlugIn;
using System;

namespace Garveno.Translate
{
    [PropertyDefinitionTypePlugIn(Description = "A property for list of strings", DisplayName = "Garveno String List")]
    public class PropertyContentReferenceList : PropertyLongString
    {
    }
}
