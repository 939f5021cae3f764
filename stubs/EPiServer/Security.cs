// Stand-in for the EPiServer CMS host (not the real product): EPiServer.Security. Access rights
// are kept per content item; an item without an entry lets everyone do everything.
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using System.Web;
using EPiServer.Core;

namespace EPiServer.Security
{
    [Flags]
    public enum AccessLevel
    {
        NoAccess = 0,
        Read = 1,
        Create = 2,
        Edit = 4,
        Delete = 8,
        Publish = 16,
        Administer = 32,
        FullAccess = 63
    }

    public interface IContentSecurityDescriptor
    {
        bool HasAccess(IPrincipal principal, AccessLevel access);
    }

    /// <summary>Rights granted per user or role name; "Everyone" applies to all.</summary>
    public class ContentAccessControlList : IContentSecurityDescriptor
    {
        public Dictionary<string, AccessLevel> Entries { get; } = new Dictionary<string, AccessLevel>();

        public bool HasAccess(IPrincipal principal, AccessLevel access)
        {
            foreach (var entry in Entries)
            {
                // Here Everyone is a literal entry key that grants to any principal, even a null
                // one, whereas the real host resolves Everyone as a virtual role.
                var applies = entry.Key == "Everyone" || (principal != null && (principal.Identity?.Name == entry.Key || principal.IsInRole(entry.Key)));
                if (applies && (entry.Value & access) == access)
                    return true;
            }
            return false;
        }
    }

    public interface IContentSecurityRepository
    {
        IContentSecurityDescriptor Get(ContentReference contentLink);
    }

    public class InMemoryContentSecurityRepository : IContentSecurityRepository
    {
        private readonly Dictionary<int, ContentAccessControlList> _lists = new Dictionary<int, ContentAccessControlList>();

        public void Save(ContentReference contentLink, ContentAccessControlList acl)
        {
            _lists[contentLink.ID] = acl;
        }

        public IContentSecurityDescriptor Get(ContentReference contentLink)
        {
            if (_lists.TryGetValue(contentLink.ID, out var acl))
                return acl;
            var everyone = new ContentAccessControlList();
            everyone.Entries.Add("Everyone", AccessLevel.FullAccess);
            return everyone;
        }
    }

    /// <summary>The current user: the request's user, else the thread's.</summary>
    public static class PrincipalInfo
    {
        public static IPrincipal CurrentPrincipal
        {
            get { return HttpContext.Current?.User ?? Thread.CurrentPrincipal; }
        }

        public static PrincipalInfoData Current
        {
            get { return new PrincipalInfoData(CurrentPrincipal); }
        }

        /// <summary>Role that counts as administrator.</summary>
        public static string AdministratorRole { get; set; } = "Administrators";

        public static bool HasAdminAccess
        {
            get { return CurrentPrincipal?.IsInRole(AdministratorRole) == true; }
        }
    }

    public class PrincipalInfoData
    {
        public PrincipalInfoData(IPrincipal principal)
        {
            Principal = principal;
        }

        public IPrincipal Principal { get; }

        public string Name
        {
            get { return Principal?.Identity?.Name ?? ""; }
        }
    }
}
