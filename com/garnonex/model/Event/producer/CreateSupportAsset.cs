/*
 * Models a create-support-asset event: identifiers, file and content classification, name, tags
 * and a description that can instead hold job metadata as XML. parseNode maps child elements into
 * fields, converting fileType and contentType text into enum values, and appendElements and
 * RanderToXML write them back out. The description field is shared by setDescription,
 * getJobMetadata and setJobMetadata, which treat plain text and metadata XML as mutually
 * exclusive, so the order in which they are called decides whether a call throws. validate
 * requires an id, a name and at least one of asset id or project id.
 */
using System;
using System.Text;
using com.garnonex.model.Event.metadata;
using com.garnonex.model.enm;
using System.Xml;

namespace com.garnonex.model.Event.producer
{
	public class CreateSupportAsset : AbsEvent
	{
		/// <summary>
		/// Each new instance receives a generated id at construction, so a fresh event carries one
		/// even if setSupportAssetId is never called; parsing replaces it when the XML has the
		/// element.
		/// </summary>
		private String supportAssetId = com.garnonex.util.IdGenerator.createId();
		private String supportAssetNativeId;
		private String projectId;
		private String assetId;
		private FileType fileType;
		private String fileExt;
		private ContentType contentType;
		private String name;
		private String tags;
		private String description;

			public String getAssetId()
			{
				return assetId;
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

			public String getSupportAssetId()
			{
				return supportAssetId;
			}

			public String getSupportAssetNativeId()
			{
				return supportAssetNativeId;
			}

			public String getTags()
			{
				return tags;
			}

			public void setAssetId(String assetId)
			{
				this.assetId = assetId;
			}

			public void setContentType(ContentType contentType)
			{
				this.contentType = contentType;
			}

			/// <summary>
			/// Refuses to overwrite a description that currently parses as job metadata; when
			/// getJobMetadata returns null the new text is stored. The same check runs for each
			/// description element during parsing, so a second description child after one holding
			/// metadata XML throws.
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

			public void setSupportAssetId(String supportAssetId)
			{
				this.supportAssetId = supportAssetId;
			}

			public void setSupportAssetNativeId(String supportAssetNativeId)
			{
				this.supportAssetNativeId = supportAssetNativeId;
			}

			public void setTags(String tags)
			{
				this.tags = tags;
			}

			/// <summary>
			/// Job metadata has no field of its own: it is reparsed from the description text on
			/// every call, and a MetadataException from the factory is turned into null, so
			/// ordinary prose in the description reads as no metadata.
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
			/// Stores the metadata as XML in the description when the description is null, empty,
			/// or already metadata; replacing old metadata with new is allowed, but plain text
			/// already present makes the call throw.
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
			/// Checks run in order and the first failure wins; for example a valid id and name with
			/// neither asset id nor project id yields the either-or message, while setting just one
			/// of them passes on to the base checks.
			/// </summary>
			public String validate()
			{
				if (supportAssetId == null || supportAssetId.Length == 0)
				{
					return "Invalid support asset ID.";
				}
				if (name == null || name.Length == 0)
				{
					return "Invalid asset name.";
				}
				if (assetId == null || assetId.Length == 0)
				{
					if (projectId == null || projectId.Length == 0)
					{
						return "Either a project ID or an asset ID needs to be specified.";
					}
				}
				return base.validate();
			}

			protected override String getJavaTagName()
			{
				return "com.garnonex.model.event.producer.CreateSupportAsset";
			}

			/// <summary>
			/// Each branch compares lower-cased names, so ContentType and contentType both match;
			/// unknown children are ignored.
			/// </summary>
			protected override void parseNode(System.Xml.XmlNode childNode)
			{
				if (childNode.Name.ToLower() == ("supportAssetId".ToLower()))
				{
					setSupportAssetId(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("supportAssetNativeId".ToLower()))
				{
					setSupportAssetNativeId(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("projectId".ToLower()))
				{
					setProjectId(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("assetId".ToLower()))
				{
					setAssetId(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("fileType".ToLower()))
				{
					// Values are matched exactly and case-sensitively; "pdf" or any unlisted text
					// falls to FileType.Other.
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
					// Anything other than exactly Legal or Marketing, including empty text,
					// becomes ContentType.Technical.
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
					setDescription(childNode.InnerText);
				}
			}


			/// <summary>
			/// The enum fields are written with ToString, which produces the same names the parser
			/// looks for, so a written value reads back as the same member.
			/// </summary>
			protected override void appendElements(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
			{
				appendElement(doc, root, "supportAssetId", getSupportAssetId());
				appendElement(doc, root, "supportAssetNativeId", getSupportAssetNativeId());
				appendElement(doc, root, "projectId", getProjectId());
				appendElement(doc, root, "assetId", getAssetId());
				appendElement(doc, root, "fileType", getFileType().ToString());
				appendElement(doc, root, "fileExt", getFileExt());
				appendElement(doc, root, "contentType", getContentType().ToString());
				appendElement(doc, root, "name", getName());
				appendElement(doc, root, "tags", getTags());
				appendElement(doc, root, "description", getDescription());
			}

		private static String escapeXml(Object value)
		{
			return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
		}

		/// <summary>
		/// Unlike appendElements, this text form skips every optional string element that is null.
		/// </summary>
		public static String RanderToXML(CreateSupportAsset eventObject)
		{
            StringBuilder buffer = new StringBuilder();

            buffer.Append("<com.garnonex.model.event.producer.CreateSupportAsset>\n");
            if (eventObject.getSupportAssetId() != null)
            {
                buffer.Append("  <supportAssetId>" + escapeXml(eventObject.getSupportAssetId()) + "</supportAssetId>\n");
            }
            if (eventObject.getSupportAssetNativeId() != null)
            {
                buffer.Append("  <supportAssetNativeId>" + escapeXml(eventObject.getSupportAssetNativeId()) + "</supportAssetNativeId>\n");
            }
            if (eventObject.getProjectId() != null)
            {
                buffer.Append("  <projectId>" + escapeXml(eventObject.getProjectId()) + "</projectId>\n");
            }
            if (eventObject.getAssetId() != null)
            {
                buffer.Append("  <assetId>" + escapeXml(eventObject.getAssetId()) + "</assetId>\n");
            }
            // fileType and contentType are always emitted; if never set they hold the enum's
            // default value.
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
            buffer.Append("</com.garnonex.model.event.producer.CreateSupportAsset>");

            return buffer.ToString();
		}
	}
}
