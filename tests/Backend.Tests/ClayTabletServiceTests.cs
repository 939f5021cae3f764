using System;
using System.IO;
using System.Text;
using ClayTablet;
using FenbeRio.EPiServer.Workspace.Models;
using Garveno.Translate;
using Start;
using TranslationPlatform;
using Xunit;

namespace Backend.Tests
{
    public class ClayTabletServiceTests
    {
        [Fact]
        public void SentProjectComesBackFromTheProviderAsAcceptedAndDownloadedTasks()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "claytablet-" + Guid.NewGuid().ToString("N"))).FullName;
            string producer = Host.Account(folder, "producer"), provider = Host.Account(folder, "provider");
            var service = new ClayTabletService(new Log4NetLogger("test"));
            service.Connect(producer, provider, true);
            var model = new SendProjectModel { ProjectName = "Docs", SourceLanguage = "en-US", TargetLanguages = new[] { "fr-FR" }, JobDueDate = DateTime.Today };
            model.Assets.Add(new SendProjectAssetModel { AssetID = "asset-1", EPiServerPageID = "5", Name = "Start", FileBytes = Encoding.UTF8.GetBytes("<Page Id=\"5\" />"), TargetLanguage = "fr-FR" });

            Assert.False(string.IsNullOrEmpty(service.SendProject(model)));
            new QueueProvider(provider, producer).CheckMessages(10);

            var accepted = service.ReadProjectMessage();
            Assert.Equal(ProjectMessageModelType.WORK_IN_PROGRESS, accepted.Type);
            Assert.Equal("5", accepted.AssetNativeId);
            service.DeleteMessage(accepted);
            var downloaded = service.ReadProjectMessage();
            Assert.Equal(ProjectMessageModelType.ASSET_DOWNLOADED, downloaded.Type);
            Assert.Equal(accepted.AssetTaskId, downloaded.AssetTaskId);
            Assert.Equal("<Page Id=\"5\" />", downloaded.XML);
            service.DeleteMessage(downloaded);
            Assert.Null(service.ReadProjectMessage());
        }
    }
}
