/*
 * Finds translation projects and their assets beneath one workspace node through the content
 * repository, caching asset-ID-to-content-ID pairs between calls. GetByAssetId answers from the
 * cache when it can. Otherwise it calls FindAssetInDatabase, which scans the assets of projects
 * not yet fully scanned and caches each asset until it reaches the requested ID. The cache and the
 * set of scanned projects last as long as the instance.
 */
using Castle.Core.Internal;
using EPiServer;
using EPiServer.Core;
using System.Collections.Generic;
using System.Linq;

namespace Garveno.Translate
{

    public class AssetsFinderService
    {
        IContentRepository _contentRepository;
        private readonly ContentReference _workspaceLink;

        /// <summary>
        /// Maps an asset's AssetID to its content ID; the first asset seen wins when two share an
        /// AssetID.
        /// </summary>
        private Dictionary<string, int> _translationAssetsDictionary;
        /// <summary>
        /// Content IDs of projects whose assets have all been cached; later scans skip them.
        /// </summary>
        private List<int> _indexedProjects = new List<int>();

        public AssetsFinderService(IContentRepository contentRepository, ContentReference workspaceLink)
        {
            _contentRepository = contentRepository;
            _workspaceLink = workspaceLink;
            _translationAssetsDictionary = new Dictionary<string, int>(100);
        }

        public TranslationProject ProjectExists(string assetNativeId)
        {
            // Matches on the project's content ID as text, so "42" finds project 42 while "042"
            // finds nothing; null or empty input returns null.
            return !assetNativeId.IsNullOrEmpty() ? _contentRepository.GetChildren<TranslationProject>(_workspaceLink).FirstOrDefault(x => x.ContentLink.ID.ToString() == assetNativeId) : null;
        }

        public TranslationProjectAsset GetByAssetId(string assetId)
        {
            if (string.IsNullOrEmpty(assetId))
                return null;


            ContentReference assetContentReference;

            if (!_translationAssetsDictionary.ContainsKey(assetId))
            {
                assetContentReference = FindAssetInDatabase(assetId);
            }
            else
            {
                assetContentReference = new ContentReference(_translationAssetsDictionary[assetId]);
            }

            return assetContentReference == ContentReference.EmptyReference ? null : _contentRepository.Get<TranslationProjectAsset>(assetContentReference);
        }

        private ContentReference FindAssetInDatabase(string assetId)
        {
            foreach (var prj in _contentRepository.GetChildren<TranslationProject>(_workspaceLink))
            {
                if (!_indexedProjects.Contains(prj.ContentLink.ID))
                {
                    foreach (var ta in _contentRepository.GetChildren<TranslationProjectAsset>(prj.ContentLink))
                    {
                        if (!_translationAssetsDictionary.ContainsKey(ta.AssetID))
                        {
                            _translationAssetsDictionary.Add(ta.AssetID, ta.ContentLink.ID);
                            if (assetId == ta.AssetID)
                                return ta.ContentLink;
                        }
                    }
                    // A project is marked only after a full pass; returning on a match leaves it
                    // unmarked, so its remaining assets are scanned on a later miss.
                    _indexedProjects.Add(prj.ContentLink.ID);
                }
            }

            return ContentReference.EmptyReference;
        }
    }
}
