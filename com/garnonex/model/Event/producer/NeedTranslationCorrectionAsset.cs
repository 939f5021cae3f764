/*
 * Models an event requesting translation correction of an asset: ids, file and content
 * classification, name, tags, a description that may carry job metadata, and source and target
 * language codes. parseNode turns child elements into fields with text-to-enum mapping,
 * appendElements writes every field through the inherited helper, and RanderToXML writes a text
 * form that skips null strings. Description and job metadata share one field, and setDescription
 * and setJobMetadata each consult getJobMetadata so only one kind of content is held at a time.
 * validate requires an asset id, a name and both language codes.
 */
using System;
using System.Text;
using com.garnonex.model.Event.metadata;
using com.garnonex.model.enm;
using System.Xml;

namespace com.garnonex.model.Event.producer
{
	public class NeedTranslationCorrectionAsset : AbsEvent
	{
		/// <summary>
		/// A generated id is assigned when the object is created; setAssetId or an assetId element
		/// in parsed XML overwrites it.
		/// </summary>
		private String assetId = com.garnonex.util.IdGenerator.createId();
		private String assetNativeId;
		private String projectId;
		private FileType fileType;
		private String fileExt;
		private ContentType contentType;
		private String name;
		private String tags;
		private String description;
		/// <summary>
		/// The language codes are held as plain strings; nothing here checks their format, only
		/// that they are non-empty in validate.
		/// </summary>
		private String sourceLanguageCode;
		private String targetLanguageCode;

			public string getAssetId()
			{
				return assetId;
			}

			public String getAssetNativeId()
			{
				return assetNativeId;
			}

			public ContentType getContentType()
			{
				return contentType;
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

			public String getName()
			{
				return name;
			}

			public String getProjectId()
			{
				return projectId;
			}

			public String getSourceLanguageCode()
			{
				return sourceLanguageCode;
			}

			public String getTags()
			{
				return tags;
			}

			public String getTargetLanguageCode()
			{
				return targetLanguageCode;
			}

			public void setAssetId(String assetId)
			{
				this.assetId = assetId;
			}

			public void setAssetNativeId(String assetNativeId)
			{
				this.assetNativeId = assetNativeId;
			}

			public void setContentType(ContentType contentType)
			{
				this.contentType = contentType;
			}

			/// <summary>
			/// Throws when the current description already parses as job metadata, so plain text
			/// cannot silently replace metadata; otherwise the value is stored, null included.
			/// </summary>
			public void setDescription(String description)
			{
				if (getJobMetadata() != null)
				{
					throw new MetadataException("Description and job metadata are mutually exclusive, cannot set description when job metadata is already set");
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

			public void setName(String name)
			{
				this.name = name;
			}

			public void setProjectId(String projectId)
			{
				this.projectId = projectId;
			}

			public void setSourceLanguageCode(String sourceLanguageCode)
			{
				this.sourceLanguageCode = sourceLanguageCode;
			}

			public void setTags(String tags)
			{
				this.tags = tags;
			}

			public void setTargetLanguageCode(String targetLanguageCode)
			{
				this.targetLanguageCode = targetLanguageCode;
			}

			/// <summary>
			/// Parses the description on each call instead of caching, so the result always
			/// reflects the current description; a MetadataException during parsing is reported as
			/// null.
			/// </summary>
			public IJobMetadata getJobMetadata()
			{
				try
				{
					return com.garnonex.model.Event.metadata.MetadataFactory.getJobMetadataFromXml(description);
				}
				catch (MetadataException e)
				{
					return null;
				}
			}

			/// <summary>
			/// Accepted when the description is null, empty or already metadata, in which case it
			/// is replaced by the metadata's XML; a description holding other text makes the call
			/// throw instead.
			/// </summary>
			public void setJobMetadata(IJobMetadata jobMetaData)
			{
				if (string.IsNullOrEmpty(description) || getJobMetadata() != null)
				{
					description = jobMetaData.toXml();
				}
				else
				{
					throw new MetadataException("Description and job metadata are mutually exclusive, cannot set job metadata when description is already set");
				}
			}

			/// <summary>
			/// Returns on the first problem: for instance, a named asset with a source code but no
			/// target code yields the target-language message before the base checks run.
			/// </summary>
			public String validate()
			{
				if (assetId == null || assetId.Length == 0)
				{
					return "Invalid asset ID.";
				}
				if (name == null || name.Length == 0)
				{
					return "Invalid asset name.";
				}
				if (sourceLanguageCode == null || sourceLanguageCode.Length == 0)
				{
					return "Invalid source language code.";
				}
				if (targetLanguageCode == null || targetLanguageCode.Length == 0)
				{
					return "Invalid target language codes.";
				}
				return base.validate();
			}

			protected override String getJavaTagName()
			{
				return "com.garnonex.model.event.producer.NeedTranslationCorrectionAsset";
			}

			/// <summary>
			/// Each comparison lower-cases both names, so element names match in any casing;
			/// unrecognised children leave the object unchanged.
			/// </summary>
			protected override void parseNode(System.Xml.XmlNode childNode)
			{
				if (childNode.Name.ToLower() == ("assetId".ToLower()))
				{
					setAssetId(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("assetNativeId".ToLower()))
				{
					setAssetNativeId(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("projectId".ToLower()))
				{
					setProjectId(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("fileType".ToLower()))
				{
					// Only the exact, case-sensitive strings Text, HTML, XML and PDF map to their
					// members; everything else becomes FileType.Other.
					if (childNode.InnerText.Equals("Text"))
					{
						setFileType(FileType.Text);
					}
					else if (childNode.InnerText.Equals("HTML"))
					{
						setFileType(FileType.HTML);
					}
					else if (childNode.InnerText.Equals("XML"))
					{
						setFileType(FileType.XML);
					}
					else if (childNode.InnerText.Equals("PDF"))
					{
						setFileType(FileType.PDF);
					}
					else
					{
						setFileType(FileType.Other);
					}
				}
				else if (childNode.Name.ToLower() == ("fileExt".ToLower()))
				{
					setFileExt(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("ContentType".ToLower()))
				{
					// Legal and Marketing are matched exactly; any other text, empty included,
					// selects ContentType.Technical.
					if (childNode.InnerText.Equals("Legal"))
					{
						setContentType(ContentType.Legal);
					}
					else if (childNode.InnerText.Equals("Marketing"))
					{
						setContentType(ContentType.Marketing);
					}
					else
					{
						setContentType(ContentType.Technical);
					}
				}
				else if (childNode.Name.ToLower() == ("name".ToLower()))
				{
					setName(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("tags".ToLower()))
				{
					setTags(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("description".ToLower()))
				{
					// Parsing goes through setDescription, so a second description element after
					// one holding metadata XML raises MetadataException.
					setDescription(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("sourceLanguageCode".ToLower()))
				{
					setSourceLanguageCode(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("targetLanguageCode".ToLower()))
				{
					setTargetLanguageCode(childNode.InnerText);
				}
			}


			/// <summary>
			/// Enum values are written by name, matching the strings parseNode compares against, so
			/// they survive a write and read.
			/// </summary>
			protected override void appendElements(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
			{
				appendElement(doc, root, "assetId", getAssetId());
				appendElement(doc, root, "assetNativeId", getAssetNativeId());
				appendElement(doc, root, "projectId", getProjectId());
				appendElement(doc, root, "fileType", getFileType().ToString());
				appendElement(doc, root, "fileExt", getFileExt());
				appendElement(doc, root, "contentType", getContentType().ToString());
				appendElement(doc, root, "name", getName());
				appendElement(doc, root, "tags", getTags());
				appendElement(doc, root, "description", getDescription());
				appendElement(doc, root, "sourceLanguageCode", getSourceLanguageCode());
				appendElement(doc, root, "targetLanguageCode", getTargetLanguageCode());
			}

		private static String escapeXml(Object value)
		{
			return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
		}

		/// <summary>
		/// Optional string elements are written only when non-null, unlike appendElements.
		/// </summary>
		public static String RanderToXML(NeedTranslationCorrectionAsset eventObject)
		{
            StringBuilder buffer = new StringBuilder();

            buffer.Append("<com.garnonex.model.event.producer.NeedTranslationCorrectionAsset>\n");
            if (eventObject.getAssetId() != null)
            {
                buffer.Append("  <assetId>" + escapeXml(eventObject.getAssetId()) + "</assetId>\n");
            }
            if (eventObject.getAssetNativeId() != null)
            {
                buffer.Append("  <assetNativeId>" + escapeXml(eventObject.getAssetNativeId()) + "</assetNativeId>\n");
            }
            if (eventObject.getProjectId() != null)
            {
                buffer.Append("  <projectId>" + escapeXml(eventObject.getProjectId()) + "</projectId>\n");
            }
            // The enums are always written, so an unset file type appears as the enum's default
            // member.
            buffer.Append("  <fileType>" + eventObject.getFileType().ToString() + "</fileType>\n");
            if (eventObject.getFileExt() != null)
            {
                buffer.Append("  <fileExt>" + escapeXml(eventObject.getFileExt()) + "</fileExt>\n");
            }
            buffer.Append("  <contentType>" + eventObject.getContentType().ToString() + "</contentType>\n");
            if (eventObject.getName() != null)
            {
                buffer.Append("  <name>" + escapeXml(eventObject.getName()) + "</name>\n");
            }
            if (eventObject.getTags() != null)
            {
                buffer.Append("  <tags>" + escapeXml(eventObject.getTags()) + "</tags>\n");
            }
            if (eventObject.getDescription() != null)
            {
                buffer.Append("  <description>" + escapeXml(eventObject.getDescription()) + "</description>\n");
            }
            // Either language code is left out when null, so this text can fail validate after
            // being read back.
            if (eventObject.getSourceLanguageCode() != null)
            {
                buffer.Append("  <sourceLanguageCode>" + escapeXml(eventObject.getSourceLanguageCode()) + "</sourceLanguageCode>\n");
            }
            if (eventObject.getTargetLanguageCode() != null)
            {
                buffer.Append("  <targetLanguageCode>" + escapeXml(eventObject.getTargetLanguageCode()) + "</targetLanguageCode>\n");
            }
            buffer.Append("  <eventId>" + escapeXml(eventObject.getEventId()) + "</eventId>\n");
            buffer.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
            if (eventObject.getSourceAccountId() != null)
            {
                buffer.Append("  <sourceAccountId>" + escapeXml(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");
            }
            if (eventObject.getTargetAccountId() != null)
            {
                buffer.Append("  <targetAccountId>" + escapeXml(eventObject.getTargetAccountId()) + "</targetAccountId>\n");
            }
            buffer.Append("</com.garnonex.model.event.producer.NeedTranslationCorrectionAsset>");

            return buffer.ToString();
		}
	}
}
