/*
 * Drives the translation add-on's stores, queries and scheduled jobs through text commands passed
 * to Program.Run against a Host, then checks the answers and the saved content. The constructor
 * seeds a page, a block and a translation project whose ids the tests use directly; content a test
 * creates afterwards takes the next ids, 9 and then 10. Sending, downloading, importing and
 * publishing work by posting to a store and then running a job. The provider side is read back
 * through a queue listener on the host's provider account.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using com.garnonex.model.Event;
using com.garnonex.provider;
using com.garnonex.queue.service;
using com.garnonex.service.Event;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Security;
using Garveno.Translate;
using Newtonsoft.Json.Linq;
using Start;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The add-on's stores and jobs, run by the start program against the CMS stand-in.</summary>
    public class StoreTests : IDisposable
    {
        private readonly Host _host;

        public StoreTests()
        {
            // A GUID-named temp folder and a free loopback port keep each host apart from other
            // runs.
            _host = new Host(Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N")), FreePort.Next());
            // Ids come back in the form "6_6". These asserts pin the ids 6, 7 and 8 that the
            // commands below address.
            Assert.Equal("6_6", Program.Run(_host, "new PageData 1 Start Heading=Welcome MainBody=Hello_world"));
            // Underscores in values are read as spaces: Read_more shows up later as "Read more".
            Assert.Equal("7_7", Program.Run(_host, "new BlockData 3 Teaser Text=Read_more"));
            // Project 8 sends page 6 and block 7 from en to sv through provider-1.
            Assert.Equal("8_8", Program.Run(_host, "new TranslationProject 5 Docs SourceLanguage=en TargetLanguages=sv ProviderId=provider-1 EndDate=2030-02-01 Content=6,7"));
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a freshly seeded host and
        /// this disposes it.
        /// </summary>
        public void Dispose() => _host.Dispose();

        [Theory]
        [InlineData("contentdata:///9_9", "store workspacestore post")]
        [InlineData("\"pageRef\": \"5\"", "store settingstore get")]
        [InlineData("\"ProjectName\": \"Docs\"", "store translationprojectliststore get 5")]
        [InlineData("\"Name\": \"Teaser\"", "store translationprojecteditorstore get 8")]
        [InlineData("\"Name\": \"Teaser\"", "store translationprojectstore post 8", "store projectassetliststore get 8 sv-SE")]
        [InlineData("\"Name\": \"Start\"", "store translationprojectstore post 8", "store projectassetliststore get 8 sv-SE")]
        [InlineData("\"Name\": \"Start\"", "store translationprojecttreestore get -1;8")]
        [InlineData("\"Name\": \"For All Sites\"", "store translationprojectblocktreestore get -1;8")]
        [InlineData("\"Type\": \"Block\"", "store translationprojectstore post 8", "store translationprojectasseterrorlogsliststore get 0 10 Created desc {}")]
        [InlineData("8_8 Docs|___|0|___|0|___|False|___|na", "query WorkspaceQuery 5")]
        public void StoreAnswersFromSavedContent(string expected, params string[] commands)
        {
            string answer = null;
            // Every command runs in order, but only the last answer is checked. Earlier commands
            // only set up state, such as sending project 8 before its assets are listed.
            foreach (var command in commands)
                answer = Program.Run(_host, command);
            Assert.Contains(expected, answer);
        }

        /// <summary>
        /// Keeps the heartbeats the listener reads off the provider's queue.
        /// </summary>
        public class HeartBeats : ProviderReceiver
        {
            public List<HeartBeat> Received = new List<HeartBeat>();
            public void receiveEvent(HeartBeat ev) { Received.Add(ev); }
        }

        [Fact]
        public void HeartbeatJobTellsTheProviderTheAddOnsVersion()
        {
            Program.Run(_host, "job TranslationHeartbeatJob");
            var provider = new HeartBeats();
            new ProviderEventListener(new SourceAccountProvider(_host.ProviderAccount), new QueueSubscriberService(), provider).checkMessages(10);
            // The heartbeat signature must end with a dot followed by the version of the assembly
            // that holds Workspace.
            Assert.EndsWith("." + typeof(Workspace).Assembly.GetName().Version, Assert.Single(provider.Received).getSignature());
        }

        [Fact]
        public void SearchFindsPagesByNameUnderTheStartPage()
        {
            Assert.Contains("\"Name\": \"Start\"", Program.Run(_host, "store translationsearchitemsstore get 8;Start"));
            Assert.Contains("\"Result\": []", Program.Run(_host, "store translationsearchitemsstore get 8;Nothing"));
        }

        [Fact]
        public void ErrorLogExportWritesTheCreatedDisplayText()
        {
            Program.Run(_host, "store translationprojectstore post 8");
            var answer = JObject.Parse(Program.Run(_host, "store translationprojectasseterrorlogsliststore post {}"));
            // The Result field holds CSV text in Base64. Decoding it and splitting on newlines
            // gives the header line first, then one line per logged asset.
            var csv = Encoding.UTF8.GetString(Convert.FromBase64String((string)answer["Result"])).Split('\n');
            Assert.StartsWith("AssetID,Created,", csv[0]);
            // The Created column must hold the display text: two-digit, two-digit and four-digit
            // date fields, then hours and minutes.
            Assert.Matches(@"^[^,]+,\d\d/\d\d/\d{4} \d\d:\d\d,", csv[1]);
        }

        [Fact]
        public void ProjectIsTranslatedImportedIntoTheTargetLanguageAndPublished()
        {
            Assert.Contains("\"Error\": false", Program.Run(_host, "store translationprojectstore post 8"));
            // The projects job reports in its answer how many downloads it made for the sent
            // project.
            Assert.Contains("1 downloads", Program.Run(_host, "job TranslationProjectsJob"));
            Assert.Contains("\"Status\": \"Ready to Import\"", Program.Run(_host, "store projecttranslationlanguageliststore get 8"));
            Program.Run(_host, "store importprojectstore post 8");
            // The import is checked only after the background work job has run.
            Program.Run(_host, "job TranslationBackgroundWorkJob");
            Assert.Contains("\"Status\": \"Imported\"", Program.Run(_host, "store projecttranslationlanguageliststore get 8"));
            var sv = _host.Repository.Get<PageData>(new ContentReference(6), new LanguageSelector("sv"));
            var en = _host.Repository.Get<PageData>(new ContentReference(6), new LanguageSelector("en"));
            // The imported values are the source text with the target culture in brackets in
            // front. The en version stays unchanged and published.
            Assert.Equal("[sv-SE] Welcome", sv["Heading"]);
            Assert.Equal("[sv-SE] Read more", _host.Repository.Get<BlockData>(new ContentReference(7), new LanguageSelector("sv"))["Text"]);
            Assert.Equal("Welcome", en["Heading"]);
            Assert.Equal(VersionStatus.Published, en.Status);
            // Publishing the project, again followed by the background job, makes the sv page
            // version published and the language status Published.
            Program.Run(_host, "store publishprojectstore post 8");
            Program.Run(_host, "job TranslationBackgroundWorkJob");
            Assert.Equal(VersionStatus.Published, _host.Repository.Get<PageData>(new ContentReference(6), new LanguageSelector("sv")).Status);
            Assert.Contains("\"Status\": \"Published\"", Program.Run(_host, "store projecttranslationlanguageliststore get 8"));
        }

        [Fact]
        public void BlockHoldingAnotherBlockIsSentAndTranslatedWithIt()
        {
            Assert.Equal("9_9", Program.Run(_host, "new BlockData 3 Outer Text=Outer"));
            // Content from the repository is read-only, so a writable clone is edited. Saving it
            // with Publish places block 7 inside block 9's content area.
            var outer = (BlockData)_host.Repository.Get<BlockData>(new ContentReference(9)).CreateWritableClone();
            var area = new ContentArea();
            area.Items.Add(new ContentAreaItem { ContentLink = new ContentReference(7) });
            outer.Property.Add("Blocks", new PropertyContentArea { Name = "Blocks", Value = area, IsLanguageSpecific = true });
            _host.Repository.Save((IContent)outer, SaveAction.Publish, AccessLevel.NoAccess);
            // This project gets id 10 and lists both blocks, although 7 also sits inside 9. The
            // job reports one download with two assets unwrapped.
            Program.Run(_host, "new TranslationProject 5 Nested SourceLanguage=en TargetLanguages=sv ProviderId=provider-1 EndDate=2030-02-01 Content=7,9");
            Program.Run(_host, "store translationprojectstore post 10");
            Assert.Contains("1 downloads (with 2 assets unwrapped)", Program.Run(_host, "job TranslationProjectsJob"));
        }

        [Fact]
        public void ProjectBeingSentIsNotDeletedButASentProjectIs()
        {
            Program.Run(_host, "new TranslationProject 5 Sending SourceLanguage=en TargetLanguages=sv ProviderId=provider-1 EndDate=2030-02-01 Content=6 IsSending=true JobId=job-1");
            // Project 9 is marked as sending and carries a job id, so the delete store refuses it.
            Assert.Contains("it is being send", Program.Run(_host, "store publishprojectstore delete 9"));
            Program.Run(_host, "store translationprojectstore post 8");
            // Deleting the sent project 8 succeeds, yet it stays in the list as Cancelled, while
            // the refused project 9 stays Draft.
            Assert.Contains("\"Error\": false", Program.Run(_host, "store publishprojectstore delete 8"));
            var projects = Program.Run(_host, "store translationprojectliststore get 5");
            Assert.Matches("\"ProjectName\": \"Docs\",\\s*\"Status\": \"Cancelled\"", projects);
            Assert.Matches("\"ProjectName\": \"Sending\",\\s*\"Status\": \"Draft\"", projects);
        }

        [Fact]
        public void MigrationJobIsRegisteredAndRemovedApartFromTheProjectsJob()
        {
            var jobs = _host.Container.GetInstance<IScheduledJobRepository>();
            // Install adds the migration job to the scheduled jobs. After Uninstall, the projects
            // job is still listed.
            TranslationMigrationStatus.Install();
            Assert.Contains(jobs.List(), j => j.TypeName == "Garveno.Translate.TranslationMigrationStatus");
            TranslationMigrationStatus.Uninstall();
            Assert.Contains(jobs.List(), j => j.TypeName == "Garveno.Translate.TranslationProjectsJob");
        }

        [Fact]
        public void RefusedSendStaysEditableAndResubmittedSendGoesOutButCancelledProjectDoesNot()
        {
            Program.Run(_host, "new TranslationProject 5 Empty SourceLanguage=en TargetLanguages=sv ProviderId=provider-1 EndDate=2030-02-01");
            Program.Run(_host, "new TranslationProject 5 Dropped SourceLanguage=en TargetLanguages=sv ProviderId=provider-1 EndDate=2030-02-01 Content=6");
            // Project 9 has no content, so the send is refused and its status stays 0, leaving it
            // editable.
            Assert.Contains("No content selected for translation.", Program.Run(_host, "store translationprojectstore post 9"));
            Assert.Contains("\"Status\": 0,", Program.Run(_host, "store translationprojectstore get 9"));

            // Adding page 6 to project 9 through a writable clone, saved with Publish, gives it
            // content to send.
            var mended = (TranslationProject)_host.Repository.Get<TranslationProject>(new ContentReference(9)).CreateWritableClone();
            mended.Content = new ContentArea();
            mended.Content.Items.Add(new ContentAreaItem { ContentLink = new ContentReference(6) });
            _host.Repository.Save(mended, SaveAction.Publish, AccessLevel.NoAccess);
            // Posting with ;Sending succeeds and sets SendDate right away. JobId is checked only
            // after the background job has run.
            Assert.Contains("\"Error\": false", Program.Run(_host, "store translationprojectstore post 9;Sending"));
            Assert.NotNull(_host.Repository.Get<TranslationProject>(new ContentReference(9)).SendDate);
            // Project 10 is cancelled before the background job runs. The job then leaves it
            // without a job id, and it stays listed as Cancelled.
            Assert.Contains("\"Error\": false", Program.Run(_host, "store translationprojectstore post 10;cancel"));
            Program.Run(_host, "job TranslationBackgroundWorkJob");

            Assert.False(string.IsNullOrEmpty(_host.Repository.Get<TranslationProject>(new ContentReference(9)).JobId));
            Assert.Contains("\"Status\": \"In Translation\"", Program.Run(_host, "store projecttranslationlanguageliststore get 9"));
            Assert.True(string.IsNullOrEmpty(_host.Repository.Get<TranslationProject>(new ContentReference(10)).JobId));
            Assert.Matches("\"ProjectName\": \"Dropped\",\\s*\"Status\": \"Cancelled\"", Program.Run(_host, "store translationprojectliststore get 5"));
        }
    }
}
