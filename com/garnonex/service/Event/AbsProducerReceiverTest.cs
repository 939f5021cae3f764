/*
 * Defines reusable csUnit tests that build platform-to-producer events and hand each one to a
 * ProducerReceiver supplied by a derived fixture. Each test makes the platform account the source
 * and the producer account the target, fills mock fields, and calls receiveEvent. The only check
 * is that the call returns without throwing.
 */
using System;
using csUnit;
using com.garnonex.model.Event;
using com.garnonex.model.Event.platform;

namespace com.garnonex.service.Event {
    [TestFixture]
    public abstract class  AbsProducerReceiverTest {

        /// <summary>
        /// Not assigned here; a derived fixture must set it before any test runs, or every test
        /// fails with a null reference.
        /// </summary>
        protected ProducerReceiver receiver;

        protected String PLATFORM_ACCOUNT_ID = "demo-platform-staging";
        protected String PRODUCER_ACCOUNT_ID = "demo-producer-cms1";

        [SetUp]
        public void SetUp() {}

        [TearDown]
        public void TearDown(){}

        [Test]
        public void testProcessingError(){
            ProcessingError ev = new ProcessingError ();

            ev.setSourceAccountId(PLATFORM_ACCOUNT_ID);
            ev.setTargetAccountId(PRODUCER_ACCOUNT_ID);
            ev.setErrorMessage("mock-error-message");
            ev.setErrorDetails("mock-error-details");

            this.receiver.receiveEvent(ev);
            Assert.True(true);
        }

        [Test]
        public void testCompletedProject(){
            CompletedProject ev = new CompletedProject ();

            ev.setSourceAccountId(PLATFORM_ACCOUNT_ID);
            ev.setTargetAccountId(PRODUCER_ACCOUNT_ID);
            ev.setProjectNativeId("mock-native-id");
            ev.setProjectId("mock-project-id");

            this.receiver.receiveEvent(ev);
            Assert.True(true);
        }

        [Test]
        public void testReviewAssetTask(){
            ReviewAssetTask ev = new ReviewAssetTask ();

            ev.setSourceAccountId(PLATFORM_ACCOUNT_ID);
            ev.setTargetAccountId(PRODUCER_ACCOUNT_ID);
            ev.setAssetId("mock-asset-id");
            ev.setAssetTaskId("mock-asset-task-id");
            ev.setFileExt("txt");
            ev.setAssetNativeId("mock-native-asset-id");
            // With LanguageUtil's built-in table, "French" resolves to "fr-FR".
            ev.setTargetLanguageCode(com.garnonex.util.LanguageUtil.getCode("French"));

            this.receiver.receiveEvent(ev);
            Assert.True(true);
        }

    }
}
