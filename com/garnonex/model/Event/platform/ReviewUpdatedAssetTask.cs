/*
 * Event model for a review of an updated asset task, with the same five string fields as the
 * translation-correction review. parseNode maps child elements to fields by name, appendElements
 * serialises them back, and validate requires the task id, asset id and target language code.
 * RanderToXML emits the task fields first and the shared event fields after them.
 */
namespace com.garnonex.model.Event.platform
{
public class ReviewUpdatedAssetTask : AbsEvent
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
	/// Returns the first failing message in the order task id, asset id, target language, treating
	/// an empty string like null. The base validation decides only once all three are present.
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
	/// The tag uses a lowercase "event" segment and is the same string that RanderToXML uses for
	/// its root element.
	/// </summary>
	protected override string getJavaTagName()
	{
		return "com.garnonex.model.event.platform.ReviewUpdatedAssetTask";
	}
	/// <summary>
	/// Element names match case-insensitively through ToLower on both sides. Each match returns at
	/// once, and unknown names leave the object unchanged.
	/// </summary>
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
	/// <summary>
	/// Writes all five fields, including the optional ones, in declaration order.
	/// </summary>
	protected override void appendElements(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
	{
		base.appendElement(doc, root, "assetId", this.getAssetId());
		base.appendElement(doc, root, "assetNativeId", this.getAssetNativeId());
		base.appendElement(doc, root, "assetTaskId", this.getAssetTaskId());
		base.appendElement(doc, root, "targetLanguageCode", this.getTargetLanguageCode());
		base.appendElement(doc, root, "fileExt", this.getFileExt());
	}
	/// <summary>
	/// Hand-built XML text in which values are concatenated without escaping. Optional fields are
	/// omitted when null, and assetId is never omitted.
	/// </summary>
	public static string RanderToXML(ReviewUpdatedAssetTask eventObject)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append("<com.garnonex.model.event.platform.ReviewUpdatedAssetTask>\n");
		// A null assetId still produces an empty element here, because string concatenation treats
		// null as empty.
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
		// eventId and createDate are always present; only the two account ids are conditional.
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
		stringBuilder.Append("</com.garnonex.model.event.platform.ReviewUpdatedAssetTask>");
		return stringBuilder.ToString();
	}
}
}
