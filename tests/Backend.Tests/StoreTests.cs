using System;
using System.IO;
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
            _host = new Host(Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N")), FreePort.Next());
            Assert.Equal("6_6", Program.Run(_host, "new PageData 1 Start Heading=Welcome MainBody=Hello_world"));
            Assert.Equal("7_7", Program.Run(_host, "new BlockData 3 Teaser Text=Read_more"));
            Assert.Equal("8_8", Program.Run(_host, "new TranslationProject 5 Docs SourceLanguage=en TargetLanguages=sv ProviderId=provider-1 EndDate=2030-02-01 Content=6,7"));
        }

        public void Dispose() => _host.Dispose();

        [Theory]
        [InlineData("store workspacestore get", "\"Result\": \"Get\"")]
        [InlineData("store settingstore get", "\"pageRef\": \"5\"")]
        [InlineData("store translationprojectstore get 8", "\"Id\": \"8\"")]
        [InlineData("store translationprojectliststore get 5", "\"ProjectName\": \"Docs\"")]
        [InlineData("store translationprojecteditorstore get 8", "\"Name\": \"Teaser\"")]
        [InlineData("store projectassetliststore get 8", "\"recordsTotal\": 0")]
        [InlineData("store projecttranslationlanguageliststore get 8", "\"data\": []")]
        [InlineData("store publishprojectstore get", "\"Get\"")]
        [InlineData("store publishprojectlanguagestore get", "\"Get\"")]
        [InlineData("store importprojectstore get", "\"Get\"")]
        [InlineData("store translationprojecttreestore get -1;8", "\"Name\": \"Start\"")]
        [InlineData("store translationprojectblocktreestore get -1;8", "\"Name\": \"For All Sites\"")]
        [InlineData("store translationsearchitemsstore get 8;Start", "\"Error\": false")]
        [InlineData("store translationprojectasseterrorlogsliststore get 0 10 ProjectName asc {}", "\"recordsTotal\": 0")]
        public void StoreAnswersItsGetFromSavedContent(string command, string expected)
        {
            Assert.Contains(expected, Program.Run(_host, command));
        }

        [Fact]
        public void SentProjectIsTranslatedByThePlatformAndReadyToImport()
        {
            Assert.Contains("\"Result\": \"Post\"", Program.Run(_host, "store translationprojectstore post 8"));
            Assert.Contains("1 downloads", Program.Run(_host, "job TranslationProjectsJob"));
            var languages = Program.Run(_host, "store projecttranslationlanguageliststore get 8");
            Assert.Contains("\"Status\": \"Ready to Import\"", languages);
            Assert.Contains("\"CanImport\": true", languages);
        }

        [Fact]
        public void ProjectWithoutContentIsRefusedWhenSent()
        {
            Program.Run(_host, "new TranslationProject 5 Empty SourceLanguage=en TargetLanguages=sv ProviderId=provider-1 EndDate=2030-02-01");
            Assert.Contains("No content selected for translation.", Program.Run(_host, "store translationprojectstore post 9"));
        }
    }
}
