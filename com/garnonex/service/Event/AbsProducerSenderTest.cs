/*
 * Defines reusable csUnit tests that build producer-to-platform events and pass each one to a
 * ProducerSender supplied by a derived fixture. Here the producer account is the source and the
 * platform account the target, the reverse of the receiver tests. Events that carry content go
 * through the two-argument sendEvent with a local file name, and the others through the
 * one-argument form. Nothing is asserted, so a test fails only if sendEvent throws.
 */
using System;
using csUnit;
using com.garnonex.util;
using com.garnonex.model.enm;
using com.garnonex.model.Event;
using com.garnonex.model.Event.producer;

namespace com.garnonex.service.Event
{
	[TestFixture]
	public abstract class  AbsProducerSenderTest
	{
		/// <summary>
		/// Left null here; a derived fixture must assign it before the tests run.
		/// </summary>
		protected ProducerSender sender;

		/// <summary>
		/// Static values shared by all tests; this platform id is not the same value the receiver
		/// tests use.
		/// </summary>
		protected static String PLATFORM_ACCOUNT_ID = "demo-platform";
		protected static String PRODUCER_ACCOUNT_ID = "demo-producer-cms1";

		[SetUp]
		public void SetUp(){}

		[TearDown]
		public void TearDown(){}

		[Test]
		public void testApproveAssetTask(){
			ApproveAssetTask ev = new ApproveAssetTask ();

			ev.setSourceAccountId(PRODUCER_ACCOUNT_ID);
			ev.setTargetAccountId(PLATFORM_ACCOUNT_ID);
			ev.setAssetTaskId("mock-asset-task-id");
			ev.setFileExt("txt");
			ev.setReviewNote("mock-review-note");
			ev.setWithContent(true);
			String localFile = "assetTaskVersion.txt";

			this.sender.sendEvent(ev, localFile);
			Assert.True(true);
		}

		[Test]
		public void testCancelAsset(){
			// Cancel events carry only the id of the thing being cancelled.
			CancelAsset ev = new CancelAsset ();

			ev.setSourceAccountId(PRODUCER_ACCOUNT_ID);
			ev.setTargetAccountId(PLATFORM_ACCOUNT_ID);
			ev.setAssetId("mock-asset-id");

			this.sender.sendEvent(ev);
			Assert.True(true);
		}

		[Test]
		public void testCancelProject(){
			CancelProject ev = new CancelProject ();

			ev.setSourceAccountId(PRODUCER_ACCOUNT_ID);
			ev.setTargetAccountId(PLATFORM_ACCOUNT_ID);
			ev.setProjectId ("mock-project-id");

			this.sender.sendEvent(ev);
			Assert.True(true);
		}

		[Test]
		public void testCancelSupportAsset(){
			CancelSupportAsset ev = new CancelSupportAsset ();

			ev.setSourceAccountId(PRODUCER_ACCOUNT_ID);
			ev.setTargetAccountId(PLATFORM_ACCOUNT_ID);
			ev.setSupportAssetId("mock-support-asset-id");

			this.sender.sendEvent(ev);
			Assert.True(true);
		}

		[Test]
		public void testCreateAsset(){
			CreateAsset ev = new CreateAsset ();

			ev.setSourceAccountId(PRODUCER_ACCOUNT_ID);
			ev.setTargetAccountId(PLATFORM_ACCOUNT_ID);
			ev.setProjectId("mock-project-id");
			ev.setAssetNativeId("mock-native-id");
			ev.setName("mock-name");
			// Tags go in as one comma-separated string, not as an array.
			ev.setTags("tag1, tag2");
			ev.setDescription("mock-description");
			// Content type and file type are enum values, while the file extension is a plain
			// string.
			ev.setContentType(ContentType.Technical);
			ev.setFileType(FileType.Text);
			ev.setFileExt("txt");
			ev.setSourceLanguageCode(com.garnonex.util.LanguageUtil.getCode("English"));
			// Target languages are an array, here "fr-FR" and "es-ES" from LanguageUtil's table.
			ev.setTargetLanguageCodes(
				new string[] { 
					com.garnonex.util.LanguageUtil.getCode("French"),
					com.garnonex.util.LanguageUtil.getCode("Spanish")}
			);
			ev.setAdditionalServicesRequest("mock-additional-service-request");
			String localFile = "asset.txt";

			this.sender.sendEvent(ev, localFile);
			Assert.True(true);
		}

		[Test]
		public void testCreateSupportAsset(){
			// A support asset names both its project and the asset it belongs to, and is sent with
			// its own local file.
			CreateSupportAsset ev = new CreateSupportAsset ();

			ev.setSourceAccountId(PRODUCER_ACCOUNT_ID);
			ev.setTargetAccountId(PLATFORM_ACCOUNT_ID);
			ev.setProjectId("mock-project-id");
			ev.setAssetId("mock-asset-id");
			ev.setSupportAssetNativeId("mock-native-id");
			ev.setName("mock-name");
			ev.setTags("tag1, tag2");
			ev.setDescription("mock-description");
			ev.setContentType(ContentType.Technical);
			ev.setFileType(FileType.Text);
			ev.setFileExt("txt");
			String localFile = "supportAsset.txt";

			this.sender.sendEvent(ev, localFile);
			Assert.True(true);
		}

		[Test]
		public void testRejectAssetTask(){
			// Built exactly like the approve event: a review note, the content flag set and the
			// same local file.
			RejectAssetTask ev = new RejectAssetTask ();

			ev.setSourceAccountId(PRODUCER_ACCOUNT_ID);
			ev.setTargetAccountId(PLATFORM_ACCOUNT_ID);
			ev.setAssetTaskId("mock-asset-task-id");
			ev.setFileExt("txt");
			ev.setReviewNote("mock-review-note");
			ev.setWithContent(true);
			String localFile = "assetTaskVersion.txt";

			this.sender.sendEvent(ev, localFile);
			Assert.True(true);
		}

		[Test]
		public void testSubmitProject(){
			// Project submission carries no file, so the one-argument sendEvent is used.
			SubmitProject ev = new SubmitProject ();

			ev.setSourceAccountId(PRODUCER_ACCOUNT_ID);
			ev.setTargetAccountId(PLATFORM_ACCOUNT_ID);
			ev.setProjectId("mock-project-id");
			ev.setProjectNativeId("mock-native-id");
			ev.setName("mock-name");
			ev.setTags("tag1, tag2");
			ev.setDescription("mock-description");
			ev.setAdditionalServicesRequest("mock-additional-service-request");

			this.sender.sendEvent(ev);
			Assert.True(true);
		}
	}
}
