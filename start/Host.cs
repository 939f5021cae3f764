/*
 * Stands up an in-process EPiServer host for the add-on without a web server. The constructor
 * first seeds an in-memory repository with a catalog folder and three languages. It then registers
 * the host's services and every add-on type marked with ServiceConfiguration, installs the
 * container as the service locator, and initializes the add-on's modules. Only after that does it
 * create the two queue accounts, start the local content API server and point the first Workspace
 * under the root at them. Dispose shuts down the engine and then the server.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using com.garnonex.model.Event;
using EPiServer;
using EPiServer.Core;
using EPiServer.Core.Internal;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Framework.Blobs;
using EPiServer.Framework.Initialization;
using EPiServer.Packaging;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ContentQuery;
using EPiServer.Web;
using Garveno.Translate;
using Mediachase.Commerce.Catalog;
using TranslationPlatform;

namespace Start
{
    /// <summary>
    /// Does what the CMS does for the add-on: registers the host's services and the add-on's
    /// [ServiceConfiguration] classes, runs its [InitializableModule]s, and sets the workspace's
    /// connector settings to this machine's platform replacements.
    /// </summary>
    public class Host : IDisposable
    {
        public Host(string dataFolder, int contentApiPort)
        {
            var events = new ContentEvents();
            // The same ContentEvents object is registered as IContentEvents below, so modules
            // subscribe to the instance the repository was built with.
            Repository = new InMemoryContentRepository(events);
            // The catalog folder's reference without version is what ReferenceConverter receives
            // when it is registered.
            var catalog = Repository.Save(new ContentFolder { Name = "Catalog", ParentLink = ContentReference.RootPage }, SaveAction.Publish).ToReferenceWithoutVersion();
            var languages = new LanguageBranchRepository();
            foreach (var language in new[] { "en", "sv", "de" })
                languages.Save(new LanguageBranch(System.Globalization.CultureInfo.GetCultureInfo(language)));
            // Registered twice, under the interface and under its own type, so both lookups return
            // this one instance.
            var jobs = new ScheduledJobRepository();
            Container = new ServiceContainer()
                .Register<IContentRepository>(Repository).Register<IContentLoader>(Repository)
                .Register<IContentVersionRepository>(Repository).Register<IContentEvents>(events)
                .Register<ILanguageBranchRepository>(languages).Register<IScheduledJobRepository>(jobs).Register(jobs)
                .Register<ISiteDefinitionRepository>(new SiteDefinitionRepository())
                .Register<IContentSecurityRepository>(new InMemoryContentSecurityRepository())
                .Register<IPublishedStateAssessor>(new PublishedStateAssessor())
                .Register<IBlobFactory>(new MemoryBlobFactory())
                .Register<IContentQueryHelper>(new ContentQueryHelper())
                .Register(new ReferenceConverter(catalog));
            var addOn = typeof(Workspace).Assembly;
            // For each attribute, finds the Register overload with two generic arguments (service,
            // then implementation), which Single requires to be exactly one. A type without a
            // ServiceType is registered as itself, and a type with several attributes is
            // registered once per attribute.
            foreach (var type in addOn.GetTypes())
                foreach (var configuration in type.GetCustomAttributes<ServiceConfigurationAttribute>())
                    typeof(ServiceContainer).GetMethods().Single(m => m.Name == "Register" && m.IsGenericMethodDefinition && m.GetGenericArguments().Length == 2)
                        .MakeGenericMethod(configuration.ServiceType ?? type, type).Invoke(Container, null);
            // Set before Initialize so that modules resolving through ServiceLocator see this
            // container.
            ServiceLocator.SetLocator(Container);
            SiteDefinition.Current = new SiteDefinition { Name = "Site", SiteUrl = new Uri("http://localhost/"), StartPage = ContentReference.RootPage };
            Engine = new InitializationEngine(new[] { addOn });
            Engine.Initialize();
            // Runs after Initialize, in the order of Modules, only for modules that also implement
            // IPackageNotification.
            foreach (var package in Engine.Modules.OfType<IPackageNotification>())
                package.AfterInstall();

            Directory.CreateDirectory(dataFolder);
            ProducerAccount = Account(dataFolder, "producer");
            ProviderAccount = Account(dataFolder, "provider");
            ContentApi = new ContentApiServer(contentApiPort);
            // First throws if no Workspace is under the root by now. Loaded content is read-only,
            // so it is cloned before editing.
            var workspace = (Workspace)Repository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).First().CreateWritableClone();
            workspace.SourceXML = ProducerAccount;
            workspace.TargetXML = ProviderAccount;
            // Both the REST and the OAuth URL point to the local ContentApiServer, so token and
            // API calls stay on this machine.
            workspace.RestUrl = workspace.OAuthRestUrl = ContentApi.RestUrl;
            workspace.ClientId = "garveno";
            workspace.ClientSecret = "secret";
            // Passing NoAccess as the required level skips the access check for this save.
            Repository.Save(workspace, SaveAction.Publish, AccessLevel.NoAccess);
        }

        public InMemoryContentRepository Repository { get; }

        public ServiceContainer Container { get; }

        public InitializationEngine Engine { get; }

        public ContentApiServer ContentApi { get; }

        /// <summary>The add-on's account on the event queue (the workspace's source XML).</summary>
        public string ProducerAccount { get; }

        /// <summary>The provider's account (the workspace's target XML).</summary>
        public string ProviderAccount { get; }

        /// <summary>The provider on the event queue answers what the add-on has sent it.</summary>
        public void AnswerFromPlatform()
        {
            // QueueProvider gets the provider account first and the producer account second, the
            // reverse of the workspace's source and target.
            new QueueProvider(ProviderAccount, ProducerAccount).CheckMessages(100);
        }

        public void Dispose()
        {
            Engine.Uninitialize();
            ContentApi.Dispose();
        }

        /// <summary>An event-queue account whose queue and bucket are folders under dataFolder.</summary>
        public static string Account(string dataFolder, string name)
        {
            var account = new Account();
            account.setId(name);
            account.setPublicKey(name);
            // The name doubles as id, public key and private key, so accounts differ only by name.
            // Queue and bucket are absolute folder paths: the name producer gives producer-queue
            // and producer-bucket under dataFolder.
            account.setPrivateKey(name);
            account.setQueueEndpoint(Path.GetFullPath(Path.Combine(dataFolder, name + "-queue")));
            account.setStorageBucket(Path.GetFullPath(Path.Combine(dataFolder, name + "-bucket")));
            return com.garnonex.model.Event.Account.toXml(account);
        }
    }
}
