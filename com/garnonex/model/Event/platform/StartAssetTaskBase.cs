/*
 * Abstract base for start-asset-task events that holds a task's project, asset, file and language
 * details and converts them to and from XML. Subclasses supply isPendingQuote and the root tag
 * name. parseNode maps each child element to a field and turns text values into FileType and
 * ContentType members, while appendElements writes fourteen elements in a fixed order. validate
 * checks five required identifiers and codes before the base checks, and getJobMetadata reads the
 * description text as job metadata XML.
 */
using com.garnonex.model.enm;
using com.garnonex.model.Event.metadata;
using System;
using System.Xml;
namespace com.garnonex.model.Event.platform
{
public abstract class StartAssetTaskBase : AbsEvent
{
	private string assetTaskId;

	private string projectId;

	private string projectName;

	/// <summary>
	/// A value type, so it is never null. When no projectDeadline element is parsed it stays
	/// DateTime.MinValue and is still serialised.
	/// </summary>
	private DateTime projectDeadline;

	private string assetId;

	private FileType fileType;

	private string fileExt;

	private ContentType contentType;

	private string name;

	private string tags;

	/// <summary>
	/// Besides plain text, this may hold job metadata XML that getJobMetadata parses.
	/// </summary>
	private string description;

	private string sourceLanguageCode;

	private string targetLanguageCode;

	private string additionalServicesRequest;
	/// <summary>
	/// Implemented as false by StartAssetTask and true by StartAssetTaskQuote; the two otherwise
	/// share every field.
	/// </summary>
	public abstract bool isPendingQuote();
	public string getAdditionalServicesRequest()
	{
		return this.additionalServicesRequest;
	}
	public string getAssetId()
	{
		return this.assetId;
	}
	public string getAssetTaskId()
	{
		return this.assetTaskId;
	}
	public ContentType getContentType()
	{
		return this.contentType;
	}
	public string getDescription()
	{
		return this.description;
	}
	public string getFileExt()
	{
		return this.fileExt;
	}
	public FileType getFileType()
	{
		return this.fileType;
	}
	public string getName()
	{
		return this.name;
	}
	public string getProjectId()
	{
		return this.projectId;
	}
	public string getProjectName()
	{
		return this.projectName;
	}
	public DateTime getProjectDeadline()
	{
		return this.projectDeadline;
	}
	public string getSourceLanguageCode()
	{
		return this.sourceLanguageCode;
	}
	public string getTags()
	{
		return this.tags;
	}
	public string getTargetLanguageCode()
	{
		return this.targetLanguageCode;
	}
	public void setAdditionalServicesRequest(string additionalServicesRequest)
	{
		this.additionalServicesRequest = additionalServicesRequest;
	}
	public void setAssetId(string assetId)
	{
		this.assetId = assetId;
	}
	public void setAssetTaskId(string assetTaskId)
	{
		this.assetTaskId = assetTaskId;
	}
	public void setContentType(ContentType contentType)
	{
		this.contentType = contentType;
	}
	public void setDescription(string description)
	{
		this.description = description;
	}
	public void setFileExt(string fileExt)
	{
		this.fileExt = fileExt;
	}
	public void setFileType(FileType fileType)
	{
		this.fileType = fileType;
	}
	public void setName(string name)
	{
		this.name = name;
	}
	public void setProjectId(string projectId)
	{
		this.projectId = projectId;
	}
	public void setProjectName(string projectName)
	{
		this.projectName = projectName;
	}
	public void setProjectDeadline(DateTime projectDeadline)
	{
		this.projectDeadline = projectDeadline;
	}
	public void setSourceLanguageCode(string sourceLanguageCode)
	{
		this.sourceLanguageCode = sourceLanguageCode;
	}
	public void setTags(string tags)
	{
		this.tags = tags;
	}
	public void setTargetLanguageCode(string targetLanguageCode)
	{
		this.targetLanguageCode = targetLanguageCode;
	}
	/// <summary>
	/// Passes description to MetadataFactory.getJobMetadataFromXml. A MetadataException becomes
	/// null, so callers must handle null for descriptions that are not valid metadata, while other
	/// exception types still propagate.
	/// </summary>
	public IJobMetadata getJobMetadata()
	{
		try
		{
			return MetadataFactory.getJobMetadataFromXml(this.description);
		}
		catch (MetadataException)
		{
			return null;
		}
	}
	/// <summary>
	/// Returns the first failing message in the order task id, asset id, project id, source
	/// language, target language, and an empty string fails like null. projectName, the deadline,
	/// the file details and the free-text fields are not checked.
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
	/// <summary>
	/// Dispatches on the lowered element name. The nested else blocks only continue the same chain,
	/// and an unmatched name reaches a return without setting anything.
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
		if (childNode.Name.ToLower() == "projectName".ToLower())
		{
			this.setProjectName(childNode.InnerText);
			return;
		}
		if (childNode.Name.ToLower() == "projectDeadline".ToLower())
		{
			// The deadline text is converted by AbsEvent.dateTimeFromJavaXml, so how malformed
			// text behaves depends on that helper.
			this.setProjectDeadline(AbsEvent.dateTimeFromJavaXml(childNode.InnerText));
			return;
		}
		if (childNode.Name.ToLower() == "assetId".ToLower())
		{
			this.setAssetId(childNode.InnerText);
			return;
		}
		if (childNode.Name.ToLower() == "fileType".ToLower())
		{
			// Value matching here is exact and case-sensitive, unlike the element-name match.
			// "PDF" gives FileType.PDF, but "pdf" or any unlisted value falls through to
			// FileType.Other.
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
			if (childNode.Name.ToLower() == "fileExt".ToLower())
			{
				this.setFileExt(childNode.InnerText);
				return;
			}
			// The lowered name "contenttype" matches the "contentType" element that appendElements
			// writes. Only "Legal" and "Marketing" are recognised, and every other value,
			// including an empty one, becomes ContentType.Technical.
			if (childNode.Name.ToLower() == "ContentType".ToLower())
			{
				if (childNode.InnerText.Equals("Legal"))
				{
					this.setContentType(ContentType.Legal);
					return;
				}
				if (childNode.InnerText.Equals("Marketing"))
				{
					this.setContentType(ContentType.Marketing);
					return;
				}
				this.setContentType(ContentType.Technical);
				return;
			}
			else
			{
				if (childNode.Name.ToLower() == "name".ToLower())
				{
					this.setName(childNode.InnerText);
					return;
				}
				if (childNode.Name.ToLower() == "tags".ToLower())
				{
					this.setTags(childNode.InnerText);
					return;
				}
				if (childNode.Name.ToLower() == "description".ToLower())
				{
					this.setDescription(childNode.InnerText);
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
					return;
				}
				if (childNode.Name.ToLower() == "additionalServicesRequest".ToLower())
				{
					this.setAdditionalServicesRequest(childNode.InnerText);
				}
				return;
			}
		}
	}
	/// <summary>
	/// Enum fields are written with ToString, which gives member names such as "PDF" or "Legal"
	/// that parseNode accepts back. projectDeadline goes through AbsEvent.xmlJavaDateTime.
	/// </summary>
	protected override void appendElements(XmlDocument doc, XmlElement root)
	{
		base.appendElement(doc, root, "assetTaskId", this.getAssetTaskId());
		base.appendElement(doc, root, "projectId", this.getProjectId());
		base.appendElement(doc, root, "projectName", this.getProjectName());
		base.appendElement(doc, root, "projectDeadline", AbsEvent.xmlJavaDateTime(this.getProjectDeadline()));
		base.appendElement(doc, root, "assetId", this.getAssetId());
		base.appendElement(doc, root, "fileType", this.getFileType().ToString());
		base.appendElement(doc, root, "fileExt", this.getFileExt());
		base.appendElement(doc, root, "contentType", this.getContentType().ToString());
		base.appendElement(doc, root, "name", this.getName());
		base.appendElement(doc, root, "tags", this.getTags());
		base.appendElement(doc, root, "description", this.getDescription());
		base.appendElement(doc, root, "sourceLanguageCode", this.getSourceLanguageCode());
		base.appendElement(doc, root, "targetLanguageCode", this.getTargetLanguageCode());
		base.appendElement(doc, root, "additionalServicesRequest", this.getAdditionalServicesRequest());
	}
}
}
