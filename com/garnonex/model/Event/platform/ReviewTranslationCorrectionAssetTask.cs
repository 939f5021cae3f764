/*
 * Event model for a review step on a translation-correction asset task, carrying five string
 * fields that move to and from XML. parseNode fills one field per matching child element, and
 * appendElements writes the same five element names back. validate checks the three required
 * identifiers before deferring to the base event's checks. RanderToXML builds equivalent XML as
 * text, adding the shared fields eventId, createDate and the two account ids after the task
 * fields.
 */
namespace com.garnonex.model.Event.platform
{
public class ReviewTranslationCorrectionAssetTask : AbsEvent
{
	private string assetId;

	private string assetNativeId;

	private string assetTaskId;

	private string targetLanguageCode;

	private string fileExt;
	public string getAssetId()
	{
		return this.assetId;
	}
	public string getAssetNativeId()
	{
		return this.assetNativeId;
	}
	public string getAssetTaskId()
	{
		return this.assetTaskId;
	}
	public string getFileExt()
	{
		return this.fileExt;
	}
	public string getTargetLanguageCode()
	{
		return this.targetLanguageCode;
	}
	public void setAssetId(string assetId)
	{
		this.assetId = assetId;
	}
	public void setAssetNativeId(string assetNativeId)
	{
		this.assetNativeId = assetNativeId;
	}
	public void setAssetTaskId(string assetTaskId)
	{
		this.assetTaskId = assetTaskId;
	}
	public void setFileExt(string fileExt)
	{
		this.fileExt = fileExt;
	}
	public void setTargetLanguageCode(string targetLanguageCode)
	{
		this.targetLanguageCode = targetLanguageCode;
	}
	/// <summary>
	/// Checks fields in a fixed order and returns the message for the first one that is null or
	/// empty, so a missing task id hides a missing asset id. assetNativeId and fileExt are optional
	/// and are not checked; the base validation runs only when all three pass.
	/// </summary>
	public string validate()
	{
		if (assetTaskId == null || assetTaskId.Length == 0)
		{
			return "Invalid asset task ID.";
		}
		if (assetId == null || assetId.Length == 0)
		{
			return "Invalid asset ID.";
		}
		if (targetLanguageCode == null || targetLanguageCode.Length == 0)
		{
			return "Invalid target language code.";
		}
		return base.validate();
	}
	/// <summary>
	/// Root element name for this event. It uses a lowercase "event" package segment, unlike the C#
	/// namespace, and matches the tag that RanderToXML writes.
	/// </summary>
	protected override string getJavaTagName()
	{
		return "com.garnonex.model.event.platform.ReviewTranslationCorrectionAssetTask";
	}
	protected override void parseNode(System.Xml.XmlNode childNode)
	{
		if (childNode.Name.ToLower() == "assetId".ToLower())
		{
			this.setAssetId(childNode.InnerText);
			return;
		}
		if (childNode.Name.ToLower() == "assetNativeId".ToLower())
		{
			this.setAssetNativeId(childNode.InnerText);
			return;
		}
		if (childNode.Name.ToLower() == "assetTaskId".ToLower())
		{
			this.setAssetTaskId(childNode.InnerText);
			return;
		}
		if (childNode.Name.ToLower() == "targetLanguageCode".ToLower())
		{
			this.setTargetLanguageCode(childNode.InnerText);
			return;
		}
		if (childNode.Name.ToLower() == "fileExt".ToLower())
		{
			this.setFileExt(childNode.InnerText);
		}
	}
	protected override void appendElements(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
	{
		base.appendElement(doc, root, "assetId", this.getAssetId());
		base.appendElement(doc, root, "assetNativeId", this.getAssetNativeId());
		base.appendElement(doc, root, "assetTaskId", this.getAssetTaskId());
		base.appendElement(doc, root, "targetLanguageCode", this.getTargetLanguageCode());
		base.appendElement(doc, root, "fileExt", this.getFileExt());
	}
	/// <summary>
	/// Builds the XML string directly rather than through appendElements, and inserts values as
	/// they stand with no escaping.
	/// </summary>
	public static string RanderToXML(ReviewTranslationCorrectionAssetTask eventObject)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append("<com.garnonex.model.event.platform.ReviewTranslationCorrectionAssetTask>\n");
		// assetId is always written. A null value concatenates as an empty string, giving
		// <assetId></assetId>, while the optional fields below are left out when null.
		stringBuilder.Append("  <assetId>" + eventObject.getAssetId() + "</assetId>\n");
		if (eventObject.getAssetNativeId() != null)
		{
			stringBuilder.Append("  <assetNativeId>" + eventObject.getAssetNativeId() + "</assetNativeId>\n");
		}
		if (eventObject.getAssetTaskId() != null)
		{
			stringBuilder.Append("  <assetTaskId>" + eventObject.getAssetTaskId() + "</assetTaskId>\n");
		}
		if (eventObject.getTargetLanguageCode() != null)
		{
			stringBuilder.Append("  <targetLanguageCode>" + eventObject.getTargetLanguageCode() + "</targetLanguageCode>\n");
		}
		if (eventObject.getFileExt() != null)
		{
			stringBuilder.Append("  <fileExt>" + eventObject.getFileExt() + "</fileExt>\n");
		}
		// eventId and createDate are always written, and the date is formatted through
		// AbsEvent.xmlJavaDateTime.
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
		stringBuilder.Append("</com.garnonex.model.event.platform.ReviewTranslationCorrectionAssetTask>");
		return stringBuilder.ToString();
	}
}
}
