/*
 * Supplies edit-mode choices from the enabled language branches, showing each branch's Name and
 * storing its LanguageID as the selected value.
 */
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Garveno.Translate
{
    public class LanguageSelectionFactory : ISelectionFactory
    {
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {

            List<LanguageBranch> languages = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().ListEnabled().ToList();
            // The branches are read once per call, and the projection runs when the editor
            // enumerates the result.
            return languages.Select(x => new SelectItem() { Text = x.Name, Value = x.LanguageID });

        }
    }
}
