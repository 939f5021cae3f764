using System;
using System.IO;
using System.Text;
using ClayTablet;
using com.garnonex.model.Event;
using FenbeRio.EPiServer.Workspace.Models;
using Garveno.Translate;
using TranslationPlatform;
using Xunit;

namespace Backend.Tests
{
    public class ClayTabletServiceTests
    {
        private static string AccountXml(string folder, string name)
        {
            var account = new Account();
            account.setPublicKey("pub"); account.setPrivateKey("priv");
            account.setQueueEndpoint(Path.Combine(folder, name + "-queue"));
            account.setStorageBucket(Path.Combine(folder, name + "-bucket"));
            return Account.toXml(account);
        }

        [Fact]
        public void SentProjectComesBackFromTheProviderAsAcceptedAndDownloadedTasks()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "claytablet-" + Guid.NewGuid().ToString("N"))).FullName;
            string producer = AccountXml(folder, "producer"), provider = AccountXml(folder, "provider");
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
