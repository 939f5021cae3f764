/*
 * Registers an administration content type in the Garveno group; its one declared property, View,
 * uses the garvenoasseterrologs UI hint so a custom view replaces the string editor.
 */
using EPiServer.Core;
using EPiServer.DataAnnotations;
using System.ComponentModel.DataAnnotations;

namespace Garveno.Translate
{
    [AdministrationSettings(GroupName = "Garveno", Order = 1000, Visible = true)]
    [ContentType(GUID = "E7C479BC-EB38-4F19-BF84-1448E6719287", Description = "Asset logs for the Garveno translation addon")]
    public class AssetErrorLogs : BasicContent
    {
        [UIHint("garvenoasseterrologs")]
        [Display(GroupName = "Asset logs", Name = "")]
        public virtual string View { get; set; }
    }
}
