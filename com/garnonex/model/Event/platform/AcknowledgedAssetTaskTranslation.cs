/*
 * Asset-task event subtype that adds no fields and only supplies its own XML root tag.
 */
namespace com.garnonex.model.Event.platform {
	public class AcknowledgedAssetTaskTranslation:AbsAssetTaskEvent {
	
		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.platform.AcknowledgedAssetTaskTranslation";
		}
	}
	}
