/*
 * Event model for a request to update an asset task. It carries asset, task and project ids, a
 * file type and extension, and source and target language codes. parseNode fills these from child
 * elements, appendElements writes them back in a fixed order, and validate requires five of them
 * before the base checks run. RanderToXML produces equivalent XML text by hand, followed by the
 * shared event fields.
 */
using com.garnonex.model.enm;
using System;
using System.Xml;
namespace com.garnonex.model.Event.platform
{
public class StartNeedAssetTaskUpdate : AbsEvent
{
	private string assetId;

	/// <summary>
	/// An enum field, so it is never null. If no fileType element is parsed it keeps the enum's
	/// default value and is still serialised.
	/// </summary>
	private FileType fileType;

	private string fileExt;

	private string assetTaskId;

	private string projectId;

	private string sourceLanguageCode;

	private string targetLanguageCode;
	public string getAssetTaskId()
	{
		return this.assetTaskId;
	}
	public string getAssetId()
	{
		return this.assetId;
	}
	public string getProjectId()
	{
		return this.projectId;
	}
	public string getFileExt()
	{
		return this.fileExt;
	}
	public FileType getFileType()
	{
		return this.fileType;
	}
	public string getSourceLanguageCode()
	{
		return this.sourceLanguageCode;
	}
	public string getTargetLanguageCode()
	{
		return this.targetLanguageCode;
	}
	public void setAssetId(string assetId)
	{
		this.assetId = assetId;
	}
	public void setAssetTaskId(string assetTaskId)
	{
		this.assetTaskId = assetTaskId;
	}
	public void setFileExt(string fileExt)
	{
		this.fileExt = fileExt;
	}
	public void setFileType(FileType fileType)
	{
		this.fileType = fileType;
	}
	public void setProjectId(string projectId)
	{
		this.projectId = projectId;
	}
	public void setSourceLanguageCode(string sourceLanguageCode)
	{
		this.sourceLanguageCode = sourceLanguageCode;
	}
	public void setTargetLanguageCode(string targetLanguageCode)
	{
		this.targetLanguageCode = targetLanguageCode;
	}
	/// <summary>
	/// Checks in the order task id, asset id, project id, source language, target language, and
	/// returns the message of the first field that is null or empty. fileType and fileExt are not
	/// checked, and when all five pass the base validation decides.
	/// </summary>
	public string validate()
	{
		if (this.assetTaskId == null || this.assetTaskId.Length == 0)
		{
			return "Invalid asset task ID.";
		}
		if (this.assetId == null || this.assetId.Length == 0)
		{
			return "Invalid asset ID.";
		}
		if (this.projectId == null || this.projectId.Length == 0)
		{
			return "Invalid project ID.";
		}
		if (this.sourceLanguageCode == null || this.sourceLanguageCode.Length == 0)
		{
			return "Invalid source language code.";
		}
		if (this.targetLanguageCode == null || this.targetLanguageCode.Length == 0)
		{
			return "Invalid target language code.";
		}
		return base.validate();
	}
	protected override string getJavaTagName()
	{
		return "com.garnonex.model.event.platform.StartNeedAssetTaskUpdate";
	}
	/// <summary>
	/// Handles one child element per call, comparing names after lowering both sides. Each match
	/// returns immediately, and unknown elements leave the object unchanged.
	/// </summary>
	protected override void parseNode(XmlNode childNode)
	{
		if (childNode.Name.ToLower() == "assetTaskId".ToLower())
		{
			this.setAssetTaskId(childNode.InnerText);
			return;
		}
		if (childNode.Name.ToLower() == "projectId".ToLower())
		{
			this.setProjectId(childNode.InnerText);
			return;
		}
		if (childNode.Name.ToLower() == "assetId".ToLower())
		{
			this.setAssetId(childNode.InnerText);
			return;
		}
		if (childNode.Name.ToLower() == "fileType".ToLower())
		{
			// File type values must match exactly, including case. "HTML" sets FileType.HTML,
			// while "html" or any other text sets FileType.Other, so an unexpected value is never
			// rejected.
			if (childNode.InnerText.Equals("Text"))
			{
				this.setFileType(FileType.Text);
				return;
			}
			if (childNode.InnerText.Equals("HTML"))
			{
				this.setFileType(FileType.HTML);
				return;
			}
			if (childNode.InnerText.Equals("XML"))
			{
				this.setFileType(FileType.XML);
				return;
			}
			if (childNode.InnerText.Equals("PDF"))
			{
				this.setFileType(FileType.PDF);
				return;
			}
			this.setFileType(FileType.Other);
			return;
		}
		else
		{
			// The else block only continues the name chain; reaching its final return without a
			// match sets nothing.
			if (childNode.Name.ToLower() == "fileExt".ToLower())
			{
				this.setFileExt(childNode.InnerText);
				return;
			}
			if (childNode.Name.ToLower() == "sourceLanguageCode".ToLower())
			{
				this.setSourceLanguageCode(childNode.InnerText);
				return;
			}
			if (childNode.Name.ToLower() == "targetLanguageCode".ToLower())
			{
				this.setTargetLanguageCode(childNode.InnerText);
			}
			return;
		}
	}
	/// <summary>
	/// fileType is written through ToString, giving a member name that parseNode maps back to the
	/// same member, including Other.
	/// </summary>
	protected override void appendElements(XmlDocument doc, XmlElement root)
	{
		base.appendElement(doc, root, "assetTaskId", this.getAssetTaskId());
		base.appendElement(doc, root, "projectId", this.getProjectId());
		base.appendElement(doc, root, "assetId", this.getAssetId());
		base.appendElement(doc, root, "fileType", this.getFileType().ToString());
		base.appendElement(doc, root, "fileExt", this.getFileExt());
		base.appendElement(doc, root, "sourceLanguageCode", this.getSourceLanguageCode());
		base.appendElement(doc, root, "targetLanguageCode", this.getTargetLanguageCode());
	}
	/// <summary>
	/// Builds the XML text directly with no escaping of values. Every field except assetTaskId,
	/// fileType, eventId and createDate is left out when null.
	/// </summary>
	public static string RanderToXML(StartNeedAssetTaskUpdate eventObject)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append("<com.garnonex.model.event.platform.StartNeedAssetTaskUpdate>\n");
		// assetTaskId is always written; when null it concatenates as an empty string and yields
		// an empty element.
		stringBuilder.Append("  <assetTaskId>" + eventObject.getAssetTaskId() + "</assetTaskId>\n");
		if (eventObject.getProjectId() != null)
		{
			stringBuilder.Append("  <projectId>" + eventObject.getProjectId() + "</projectId>\n");
		}
		if (eventObject.getAssetId() != null)
		{
			stringBuilder.Append("  <assetId>" + eventObject.getAssetId() + "</assetId>\n");
		}
		// fileType cannot be null, so it is always emitted.
		stringBuilder.Append("  <fileType>" + eventObject.getFileType().ToString() + "</fileType>\n");
		if (eventObject.getFileExt() != null)
		{
			stringBuilder.Append("  <fileExt>" + eventObject.getFileExt() + "</fileExt>\n");
		}
		if (eventObject.getSourceLanguageCode() != null)
		{
			stringBuilder.Append("  <sourceLanguageCode>" + eventObject.getSourceLanguageCode() + "</sourceLanguageCode>\n");
		}
		if (eventObject.getTargetLanguageCode() != null)
		{
			stringBuilder.Append("  <targetLanguageCode>" + eventObject.getTargetLanguageCode() + "</targetLanguageCode>\n");
		}
		// eventId and createDate are unconditional, and only the account ids are checked for null.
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
		stringBuilder.Append("</com.garnonex.model.event.platform.StartNeedAssetTaskUpdate>");
		return stringBuilder.ToString();
	}
}
}
