/*
 * Defines a reusable csUnit test that calls poll on a ProducerStatePoller, which a derived fixture
 * must assign; it fails only if poll throws.
 */
using csUnit;
using com.garnonex.util;
using com.garnonex.model.enm;
using com.garnonex.model.Event;
using com.garnonex.model.Event.producer;

namespace com.garnonex.service.Event
{
	[TestFixture]
	public abstract class  AbsProducerStatePollerTest
	{
		protected ProducerStatePoller poller;

		[SetUp]
		public void SetUp(){}

		[TearDown]
		public void TearDown(){}

		[Test]
		public void testPoll(){
			poller.poll();
			Assert.True(true);
		}
	}
}
