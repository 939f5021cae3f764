/*
 * Checks the event model's XML forms and helpers. A CreateAsset and an error event must survive
 * toXml then fromXml with their fields and event id, and unknown XML must read as a
 * ProcessingError. Java-style dates must convert by their zone label, an account must hide its
 * private key in XML yet give it back, and loading from a missing connection-context folder must
 * throw.
 */
using System;
using com.garnonex.model;
using com.garnonex.model.enm;
using com.garnonex.model.Event;
using com.garnonex.model.Event.platform;
using com.garnonex.model.Event.producer;
using com.garnonex.service.Event.stubs;
using Xunit;

namespace Backend.Tests
{
    public class EventModelTests
    {
        [Fact]
        public void CreateAssetRoundTripsThroughXml()
        {
            var ev = new CreateAsset();
            ev.setAssetId("a1"); ev.setName("page.xml"); ev.setFileType(FileType.XML); ev.setContentType(ContentType.Legal);
            ev.setSourceAccountId("src"); ev.setTargetAccountId("tgt");

            // The event id is never set here, yet the read-back event must carry the same one, so
            // the id made at construction is written and restored.
            var back = (CreateAsset)AbsEvent.fromXml(AbsEvent.toXml(ev));

            Assert.Equal("a1", back.getAssetId());
            Assert.Equal("page.xml", back.getName());
            Assert.Equal(FileType.XML, back.getFileType());
            Assert.Equal(ContentType.Legal, back.getContentType());
            Assert.Equal(ev.getEventId(), back.getEventId());
            Assert.Equal("src", back.getSourceAccountId());
        }

        [Fact]
        public void CreateDatesAreReadWithTheirZoneLabel()
        {
            // EST is taken as five hours behind UTC and CST as six, so 13:05:09.120 becomes
            // 18:05:09.120 and 19:05:09.120 UTC.
            Assert.Equal(new DateTime(2012, 3, 4, 18, 5, 9, 120), AbsEvent.dateTimeFromJavaXml("2012-03-04 13:05:09.120 EST").ToUniversalTime());
            Assert.Equal(new DateTime(2012, 3, 4, 19, 5, 9, 120), AbsEvent.dateTimeFromJavaXml("2012-03-04 13:05:09.120 CST").ToUniversalTime());
            // An unknown zone label is expected to leave the clock time as written. DateTime
            // equality compares ticks and ignores Kind, so this holds whatever Kind the parser
            // returns.
            Assert.Equal(new DateTime(2012, 3, 4, 13, 5, 9, 123), AbsEvent.dateTimeFromJavaXml("2012-03-04 13:05:09.123 XYZ"));
        }

        [Fact]
        public void UnknownTagAndErrorEventsReadAsProcessingError()
        {
            Assert.IsType<ProcessingError>(AbsEvent.fromXml("<unknown/>"));
            var err = new AssetTaskProcessingError();
            err.setErrorMessage("boom"); err.setAssetTaskId("t1");
            var back = (AssetTaskProcessingError)AbsEvent.fromXml(AbsEvent.toXml(err));
            Assert.Equal("boom", back.getErrorMessage());
            Assert.Equal("t1", back.getAssetTaskId());
        }

        [Fact]
        public void ValidateRefusesAnEventWithoutSourceAccount()
        {
            var ev = new CanceledAssetTask();
            ev.setAssetTaskId("t1");
            // validate returns an error message for an event without a source account and null
            // once one is set.
            Assert.Equal("Invalid source account identifier.", ev.validate());
            ev.setSourceAccountId("src");
            Assert.Null(ev.validate());
        }

        [Fact]
        public void AccountReadFromXmlGivesItsKeysBack()
        {
            var account = new Account();
            account.setPublicKey("public-1"); account.setPrivateKey("private-1"); account.setQueueType(QueueType.SQS);
            string xml = Account.toXml(account);
            // The private key must not appear as written in the XML, yet reading it back must
            // restore it, so the XML carries it in a form fromXml can undo.
            Assert.DoesNotContain("private-1", xml);

            Account back = Account.fromXml(xml);
            Assert.Equal("public-1", back.getPublicKey());
            Assert.Equal("private-1", back.getPrivateKey());
            Assert.Equal(account.getId(), back.getId());
        }

        [Fact]
        public void AccountKeyDecodesItsPrivateKeyByScheme()
        {
            var key = new AccountKey { privateKey = "secret", publicKey = "pub" };
            key.encodeAwsKey(AWSKeyEncodingScheme.AES, "k");
            // Encoding replaces privateKey in place, and decodedPrivateKey with the same decoding
            // key "k" must give the original back.
            Assert.NotEqual("secret", key.privateKey);
            key.setDecodingKey("k");
            Assert.Equal("secret", key.decodedPrivateKey());
        }

        [Fact]
        public void ConnectionContextLoadFromAMissingFolderFails()
        {
            var context = new ConnectionContext();
            // A new GUID-named path under the temp folder is never created, so load is expected to
            // throw ConnectorException naming the missing folder.
            context.setConnectionContextPath(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            Assert.Contains("Can't find the ConnectionContext Folder", Assert.Throws<ConnectorException>(() => context.load()).Message);
        }
    }
}
