/*
 * Supplies editor choices from the CMS language branches that are enabled, showing each branch's
 * name and storing its language ID.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;

namespace Garveno.Translate
{
    public class LanguageSelectionFactory : ISelectionFactory
    {
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            var repo = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>();

            // The repository is resolved from the service locator on every call, and each value is
            // the language ID boxed as object.
            return repo.ListEnabled().Select(x => new SelectItem { Text = x.Name, Value = (object)x.LanguageID });
        }
    }
}
