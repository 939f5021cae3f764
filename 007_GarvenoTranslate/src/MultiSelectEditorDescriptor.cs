/*
 * Registers an editor descriptor for string properties that carry the MultiSelectEditor UI hint,
 * which tells the edit interface to load the workspace.editors.MultiSelectEditor client widget for
 * them.
 */
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;

namespace Garveno.Translate
{
    [EditorDescriptorRegistration(TargetType = typeof(string), UIHint = MultiSelectEditorDescriptor.UIHint)]
    public class MultiSelectEditorDescriptor : EditorDescriptor
    {
        public const string UIHint = "MultiSelectEditor";

        public bool EnableContextualContent { get { return true; } }

        public MultiSelectEditorDescriptor()
        {
            ClientEditingClass = @"workspace.editors.MultiSelectEditor";
        }
    }
}
