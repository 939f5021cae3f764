/*
 * Concrete start-asset-task event that reports no pending quote and supplies its own root tag. All
 * of its fields, parsing and validation come from StartAssetTaskBase. Its RanderToXML writes the
 * task fields in the base order, followed by the shared event fields.
 */
namespace com.garnonex.model.Event.platform
{
public class StartAssetTask : StartAssetTaskBase
{
	/// <summary>
	/// Returning false is the only behavioural difference from StartAssetTaskQuote, which returns
	/// true for the same data.
	/// </summary>
	public override bool isPendingQuote()
	{
		return false;
	}
	protected override string getJavaTagName()
	{
		return "com.garnonex.model.event.platform.StartAssetTask";
	}
	/// <summary>
	/// Builds the XML as text. Only name, tags and description pass through SecurityElement.Escape,
	/// and identifiers, codes and additionalServicesRequest are inserted unchanged.
	/// </summary>
	public static string RanderToXML(StartAssetTask eventObject)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append("<com.garnonex.model.event.platform.StartAssetTask>\n");
		stringBuilder.Append("  <assetTaskId>" + eventObject.getAssetTaskId() + "</assetTaskId>\n");
		if (eventObject.getProjectId() != null)
		{
			stringBuilder.Append("  <projectId>" + eventObject.getProjectId() + "</projectId>\n");
		}
		if (eventObject.getProjectName() != null)
		{
			stringBuilder.Append("  <projectName>" + eventObject.getProjectName() + "</projectName>\n");
		}
		// projectDeadline is always written. If it was never set, the DateTime field holds
		// DateTime.MinValue, and that value is formatted.
		stringBuilder.Append("  <projectDeadline>" + AbsEvent.xmlJavaDateTime(eventObject.getProjectDeadline()) + "</projectDeadline>\n");
		if (eventObject.getAssetId() != null)
		{
			stringBuilder.Append("  <assetId>" + eventObject.getAssetId() + "</assetId>\n");
		}
		// fileType and contentType are enums, so they are never null and are always written as
		// member names such as "PDF". The base parseNode maps these names back.
		stringBuilder.Append("  <fileType>" + eventObject.getFileType().ToString() + "</fileType>\n");
		if (eventObject.getFileExt() != null)
		{
			stringBuilder.Append("  <fileExt>" + eventObject.getFileExt() + "</fileExt>\n");
		}
		stringBuilder.Append("  <contentType>" + eventObject.getContentType().ToString() + "</contentType>\n");
		if (eventObject.getName() != null)
		{
			stringBuilder.Append("  <name>" + System.Security.SecurityElement.Escape(eventObject.getName()) + "</name>\n");
		}
		if (eventObject.getTags() != null)
		{
			stringBuilder.Append("  <tags>" + System.Security.SecurityElement.Escape(eventObject.getTags()) + "</tags>\n");
		}
		if (eventObject.getDescription() != null)
		{
			stringBuilder.Append("  <description>" + System.Security.SecurityElement.Escape(eventObject.getDescription()) + "</description>\n");
		}
		if (eventObject.getSourceLanguageCode() != null)
		{
			stringBuilder.Append("  <sourceLanguageCode>" + eventObject.getSourceLanguageCode() + "</sourceLanguageCode>\n");
		}
		if (eventObject.getTargetLanguageCode() != null)
		{
			stringBuilder.Append("  <targetLanguageCode>" + eventObject.getTargetLanguageCode() + "</targetLanguageCode>\n");
		}
		if (eventObject.getAdditionalServicesRequest() != null)
		{
			stringBuilder.Append("  <additionalServicesRequest>" + eventObject.getAdditionalServicesRequest() + "</additionalServicesRequest>\n");
		}
		// The shared event fields follow the task fields, with eventId and createDate
		// unconditional.
		stringBuilder.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
		stringBuilder.Append("  <createDate>" + AbsEvent.xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
		if (eventObject.getSourceAccountId() != null)
		{
			stringBuilder.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
		}
		if (eventObject.getTargetAccountId() != null)
		{
			stringBuilder.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
		}
		stringBuilder.Append("</com.garnonex.model.event.platform.StartAssetTask>");
		return stringBuilder.ToString();
	}
}
}
