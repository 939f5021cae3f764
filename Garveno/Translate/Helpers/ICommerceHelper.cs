/*
 * Defines the commerce lookups: content references by ID, root and asset-root references, and
 * language-aware search.
 */
using System.Collections.Generic;
using EPiServer.Core;

namespace Garveno.Translate.Helpers
{
    public interface ICommerceHelper
    {
        ContentReference GetContentReference(int id);
        ContentReference GetRootLink();
        ContentReference GetForAssetRootReference();
        IList<ContentData> DoSearch(string searchString, LanguageSelector languageSelector);
    }
}
