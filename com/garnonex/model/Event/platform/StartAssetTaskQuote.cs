/*
 * Start-asset-task variant that reports a pending quote and has its own XML root tag.
 */
namespace com.garnonex.model.Event.platform
{
public class StartAssetTaskQuote : StartAssetTaskBase
{
	public override bool isPendingQuote()
	{
		return true;
	}
	protected override string getJavaTagName()
	{
		return "com.garnonex.model.event.platform.StartAssetTaskQuote";
	}
}
}
