/*
 * Event that creates or updates a TM asset for one source language and one target language,
 * optionally tied to an asset task. Like CreateAsset, it generates an asset ID on construction and
 * uses the description field to hold job metadata as XML, with setDescription and setJobMetadata
 * guarding each other. validate requires the asset ID and both language codes before running the
 * base checks. appendElements and parseNode map fields to child elements, while RanderToXML builds
 * an escaped text form.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;

namespace com.garnonex.model.Event.producer
{
	using ContentType = com.garnonex.model.enm.ContentType;
	using FileType = com.garnonex.model.enm.FileType;
	using IdGenerator = com.garnonex.util.IdGenerator;
	using IJobMetadata = com.garnonex.model.Event.metadata.IJobMetadata;
	using MetadataException = com.garnonex.model.Event.metadata.MetadataException;
	using MetadataFactory = com.garnonex.model.Event.metadata.MetadataFactory;

	public class CreateUpdateTMAsset : AbsEvent
	{
		/// <summary>
		/// Preset with a newly generated ID; parseNode replaces it when the XML has an assetId
		/// element.
		/// </summary>
		private String assetId = IdGenerator.createId();
		private String relatedAssetTaskId;
		private FileType fileType;
		private String fileExt;
		private String description;
		private String sourceLanguageCode;
		/// <summary>
		/// A single code, unlike the array in CreateAsset; validate requires it to be non-empty.
		/// </summary>
		private String targetLanguageCode;
		public String getAssetId()
		{
			return assetId;
		}
		public String getRelatedAssetTaskId()
		{
			return relatedAssetTaskId;
		}
		public String getDescription()
		{
			return description;
		}
		public String getFileExt()
		{
			return fileExt;
		}
		public FileType getFileType()
		{
			return fileType;
		}
		public String getSourceLanguageCode()
		{
			return sourceLanguageCode;
		}
		public String getTargetLanguageCode()
		{
			return targetLanguageCode;
		}

		public void setAssetId(String assetId)
		{
			this.assetId = assetId;
		}
		public void setRelatedAssetTaskId(String relatedAssetTaskId)
		{
			this.relatedAssetTaskId = relatedAssetTaskId;
		}
		/// <summary>
		/// Refuses with MetadataException when description currently parses as job metadata, while
		/// plain text can be replaced. parseNode routes the description element through here, so
		/// this rule also applies during parsing.
		/// </summary>
		public void setDescription(String description)
		{
			if(getJobMetadata() != null)
			{
				throw new MetadataException("Description and job metadata are mutually exclusive, cannot set description " + "when job metadata is already set");
			}

			this.description = description;
		}
		public void setFileExt(String fileExt)
		{
			this.fileExt = fileExt;
		}
		public void setFileType(FileType fileType)
		{
			this.fileType = fileType;
		}
		public void setSourceLanguageCode(String sourceLanguageCode)
		{
			this.sourceLanguageCode = sourceLanguageCode;
		}
		public void setTargetLanguageCode(String targetLanguageCode)
		{
			this.targetLanguageCode = targetLanguageCode;
		}
		/// <summary>
		/// Returns the first failing message, checking the asset ID, the source code, the target
		/// code, then the base checks. A missing target code reports "Invalid target language
		/// codes." in the plural.
		/// </summary>
		public String validate()
		{
			if(assetId == null || assetId.Length == 0)
			{
				return "Invalid asset ID.";
			}
			if(sourceLanguageCode == null || sourceLanguageCode.Length == 0)
			{
				return "Invalid source language code.";
			}
			if(targetLanguageCode == null || targetLanguageCode.Length == 0)
			{
				return "Invalid target language codes.";
			}
			return base.validate();
		}
		/// <summary>
		/// Parses description on each call. A MetadataException means the text is plain and is
		/// turned into null, which the setters use to decide what may be overwritten.
		/// </summary>
		public IJobMetadata getJobMetadata()
		{
			try
			{
				return MetadataFactory.getJobMetadataFromXml(description);
			}
			catch(MetadataException)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes the metadata's XML into description when it is null, empty or already metadata.
		/// If it holds plain text, MetadataException is thrown and description is left unchanged.
		/// </summary>
		public void setJobMetadata(IJobMetadata jobMetaData)
		{
			if(string.IsNullOrEmpty(description) || getJobMetadata() != null)
			{
				description = jobMetaData.toXml();
			}
			else
			{
				throw new MetadataException("Description and job metadata are mutually exclusive, cannot set job metadata " + "when description is already set");
			}
		}

		protected override String getJavaTagName()
		{
			return "com.garnonex.model.event.producer.CreateUpdateTMAsset";
		}
		/// <summary>
		/// Handles one child element, matching names case-insensitively and ignoring unknown ones.
		/// fileType values are matched case-sensitively, so "Text" maps to FileType.Text and "text"
		/// to FileType.Other.
		/// </summary>
		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower().Equals("assetId".ToLower()))
			{
				setAssetId(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("relatedAssetTaskId".ToLower()))
			{
				setRelatedAssetTaskId(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("fileType".ToLower()))
			{
				if(childNode.InnerText.Equals("Text"))
				{
					setFileType(FileType.Text);
				}
				else if(childNode.InnerText.Equals("HTML"))
				{
					setFileType(FileType.HTML);
				}
				else if(childNode.InnerText.Equals("XML"))
				{
					setFileType(FileType.XML);
				}
				else if(childNode.InnerText.Equals("PDF"))
				{
					setFileType(FileType.PDF);
				}
				else
				{
					setFileType(FileType.Other);
				}
			}
			else if(childNode.Name.ToLower().Equals("fileExt".ToLower()))
			{
				setFileExt(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("description".ToLower()))
			{
				setDescription(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("sourceLanguageCode".ToLower()))
			{
				setSourceLanguageCode(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("targetLanguageCode".ToLower()))
			{
				setTargetLanguageCode(childNode.InnerText);
			}
		}
		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetId", getAssetId());
			appendElement(doc, root, "relatedAssetTaskId", getRelatedAssetTaskId());
			// fileType is always written through ToString(), and parseNode maps that name back by
			// exact comparison.
			appendElement(doc, root, "fileType", getFileType().ToString());
			appendElement(doc, root, "fileExt", getFileExt());
			appendElement(doc, root, "description", getDescription());
			appendElement(doc, root, "sourceLanguageCode", getSourceLanguageCode());
			appendElement(doc, root, "targetLanguageCode", getTargetLanguageCode());
		}

		/// <summary>
		/// Unlike the other RanderToXML methods, every string value here, including eventId, goes
		/// through SecurityElement.Escape. Null optional fields are left out, but description is
		/// always written: Escape returns null for null, and concatenation turns that into an empty
		/// element.
		/// </summary>
		public static String RanderToXML(CreateUpdateTMAsset eventObject)
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append("<com.garnonex.model.event.producer.CreateUpdateTMAsset>\n");
			if(eventObject.getAssetId() != null)
			{
				buffer.Append("  <assetId>" + SecurityElement.Escape(eventObject.getAssetId()) + "</assetId>\n");
			}
			if(eventObject.getRelatedAssetTaskId() != null)
			{
				buffer.Append("  <relatedAssetTaskId>" + SecurityElement.Escape(eventObject.getRelatedAssetTaskId()) + "</relatedAssetTaskId>\n");
			}
			buffer.Append("  <fileType>" + eventObject.getFileType().ToString() + "</fileType>\n");
			if(eventObject.getFileExt() != null)
			{
				buffer.Append("  <fileExt>" + SecurityElement.Escape(eventObject.getFileExt()) + "</fileExt>\n");
			}
			buffer.Append("  <description>" + SecurityElement.Escape(eventObject.getDescription()) + "</description>\n");
			if(eventObject.getSourceLanguageCode() != null)
			{
				buffer.Append("  <sourceLanguageCode>" + SecurityElement.Escape(eventObject.getSourceLanguageCode()) + "</sourceLanguageCode>\n");
			}
			if(eventObject.getTargetLanguageCode() != null)
			{
				buffer.Append("  <targetLanguageCode>" + SecurityElement.Escape(eventObject.getTargetLanguageCode()) + "</targetLanguageCode>\n");
			}
			// AbsEvent
			buffer.Append("  <eventId>" + SecurityElement.Escape(eventObject.getEventId()) + "</eventId>\n");
			// createDate is always written through xmlJavaDateTime; the account IDs appear only
			// when set.
			buffer.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
			if(eventObject.getSourceAccountId() != null)
			{
				buffer.Append("  <sourceAccountId>" + SecurityElement.Escape(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");
			}
			if(eventObject.getTargetAccountId() != null)
			{
				buffer.Append("  <targetAccountId>" + SecurityElement.Escape(eventObject.getTargetAccountId()) + "</targetAccountId>\n");
			}

			buffer.Append("</com.garnonex.model.event.producer.CreateUpdateTMAsset>");
			return buffer.ToString();
		}
	}
}
