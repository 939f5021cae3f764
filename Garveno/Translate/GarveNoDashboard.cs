/*
 * Registers an administration content type in the Garveno group; its one declared property, View,
 * uses the garvenodashboard UI hint so a custom view replaces the string editor.
 */
using EPiServer.Core;
using EPiServer.DataAnnotations;
using System.ComponentModel.DataAnnotations;

namespace Garveno.Translate
{
    [AdministrationSettings(GroupName = "Garveno", Order = 1000, Visible = true)]
    [ContentType(GUID = "459B943B-8F1B-4BD2-BC8A-8EA961B923A0", Description = "Dashboard for the Garveno translation addon")]
    public class GarveNoDashboard : BasicContent
    {
        [UIHint("garvenodashboard")]
        [Display(GroupName = "Dashboard", Name = "")]
        public virtual string View { get; set; }
    }
}
