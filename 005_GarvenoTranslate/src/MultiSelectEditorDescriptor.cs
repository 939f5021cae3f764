/*
 * Registers a client-side editor for string properties that carry the MultiSelectEditor UI hint,
 * and points the CMS at the workspace.editors.MultiSelectEditor script class.
 */
using EPiServer.Shell.ObjectEditing.EditorDescriptors;

namespace Garveno.Translate
{
    [EditorDescriptorRegistration(TargetType = typeof(string), UIHint = MultiSelectEditorDescriptor.UIHint)]
    public class MultiSelectEditorDescriptor : EditorDescriptor
    {
        public const string UIHint = "MultiSelectEditor";

        public MultiSelectEditorDescriptor()
        {
            ClientEditingClass = "workspace.editors.MultiSelectEditor";
        }

        public bool EnableContextualContent
        {
            get { return true; }
        }
    }
}
