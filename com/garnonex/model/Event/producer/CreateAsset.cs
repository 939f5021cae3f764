/*
 * Event that asks for a new asset to be created, describing its file, content type, languages and
 * an optional quote request. A fresh asset ID is generated on construction and is replaced if
 * parsed XML supplies one. The description field doubles as storage for job metadata:
 * setJobMetadata stores the metadata's XML there, getJobMetadata tries to parse it back, and the
 * two setters refuse to overwrite each other. validate checks the required fields in a fixed
 * order. The object reaches XML either through appendElements and parseNode or through the static
 * RanderToXML text builder.
 */
using System;
using System.Linq;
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

	public class CreateAsset : AbsEvent
	{

		/// <summary>
		/// Each new instance gets its own ID from IdGenerator, so callers need not set one;
		/// parseNode overwrites it when the XML carries assetId.
		/// </summary>
		private String assetId = IdGenerator.createId();
		private String assetNativeId;
		private String projectId;
		private FileType fileType;
		private String fileExt;
		private ContentType contentType;
		private String name;
		private String tags;
		private String description;
		private String sourceLanguageCode;
		/// <summary>
		/// Must hold at least one entry, and every entry must be non-empty, for validate to pass.
		/// </summary>
		private String[] targetLanguageCodes;
		// The quote request is about additional services e.g. capturing, capturing with resourcing, linguistic testing, etc.
		private bool pendingQuote;
		/// <summary>
		/// Free text passed through unchanged by both serializers; validate does not look at it.
		/// </summary>
		private String additionalServicesRequest;
		public String getAdditionalServicesRequest()
		{
			return additionalServicesRequest;
		}
		public String getAssetId()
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
		public String[] getTargetLanguageCodes()
		{
			return targetLanguageCodes;
		}

		public void setAdditionalServicesRequest(String additionalServicesRequest)
		{
			this.additionalServicesRequest = additionalServicesRequest;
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
		/// Throws MetadataException when the current description parses as job metadata, so plain
		/// text cannot replace metadata; ordinary text may be replaced freely. parseNode calls this
		/// too, so a second description element following one that held metadata throws.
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
		public void setTargetLanguageCodes(String[] targetLanguageCodes)
		{
			this.targetLanguageCodes = targetLanguageCodes;
		}
		/// <summary>
		/// The metadata is derived from description on every call rather than stored. A
		/// MetadataException from parsing is swallowed and reported as null, which the setters
		/// treat as "description is plain text".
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
		/// Allowed when description is null or empty, or already holds parseable metadata, which is
		/// then replaced. Otherwise plain text is present and MetadataException is thrown. In the
		/// allowed case, a null jobMetaData raises NullReferenceException because toXml is called
		/// on it.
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

		// An order may be place without a quote and some additional services like
		// capturing, linguistic testing, etc., is then requested. The order
		/// <summary>
		/// PendingQuote defines whether there is a additional service request and therefor a new quote coming for the order.
		/// Remark: this flag does not define anything about budget or cost approval!.
		/// </summary>
		public bool isPendingQuote()
		{
			return pendingQuote;
		}
		public void setPendingQuote(bool pendingQuote)
		{
			this.pendingQuote = pendingQuote;
		}
		/// <summary>
		/// Returns the message for the first check that fails, in this order: asset ID, name,
		/// source language, target list, each target entry, then the base checks. For example, an
		/// empty name together with a null source code gives "Invalid asset name.".
		/// </summary>
		public String validate()
		{
			// assetNativeId is currently not enforced since it is not used by Garnonex
			if(assetId == null || assetId.Length == 0)
			{
				return "Invalid asset ID.";
			}
			if(name == null || name.Length == 0)
			{
				return "Invalid asset name.";
			}
			// projectId is currently not enforced since Java versions prior to
			// 1.3.5.1 did not allow it as a attribute
			if(sourceLanguageCode == null || sourceLanguageCode.Length == 0)
			{
				return "Invalid source language code.";
			}
			if(targetLanguageCodes == null || targetLanguageCodes.Length == 0)
			{
				return "Invalid target language codes.";
			}
			// A list such as {"fr", ""} passes the length check above but fails here on the empty
			// second entry.
			foreach(String tlc in targetLanguageCodes)
			{
				if(tlc == null || tlc.Length == 0)
				{
					return "Invalid target language codes.";
				}
			}
			return base.validate();
		}
		protected override String getJavaTagName()
		{
			return "com.garnonex.model.event.producer.CreateAsset";
		}
		/// <summary>
		/// Called for one child element at a time. Element names are compared case-insensitively,
		/// so "ContentType" here matches the "contentType" element that appendElements writes.
		/// Unknown names are ignored.
		/// </summary>
		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower().Equals("assetId".ToLower()))
			{
				setAssetId(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("assetNativeId".ToLower()))
			{
				setAssetNativeId(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("projectId".ToLower()))
			{// new; not part of v1.2
				setProjectId(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("fileType".ToLower()))
			{
				// Values are matched case-sensitively, so "PDF" maps to FileType.PDF, but "pdf" or
				// any unlisted value maps to FileType.Other.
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
			else if(childNode.Name.ToLower().Equals("ContentType".ToLower()))
			{
				// Also case-sensitive: "Legal" and "Marketing" map to their own values, and any
				// other text, including an empty element, becomes ContentType.Technical.
				if(childNode.InnerText.Equals("Legal"))
				{
					setContentType(ContentType.Legal);
				}
				else if(childNode.InnerText.Equals("Marketing"))
				{
					setContentType(ContentType.Marketing);
				}
				else
				{
					setContentType(ContentType.Technical);
				}
			}
			else if(childNode.Name.ToLower().Equals("name".ToLower()))
			{
				setName(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("tags".ToLower()))
			{
				setTags(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("description".ToLower()))
			{
				setDescription(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("sourceLanguageCode".ToLower()))
			{
				setSourceLanguageCode(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("targetLanguageCodes".ToLower()))
			{
				// XML format has changed in v1.3.5 from:
				//   <targetLanguageCodes>fr,ja,sp</targetLanguageCodes>
				// to:
				//   <targetLanguageCodes>
				//     <string>fr</string>
				//     <string>ja</string>
				//     <string>sp</string>
				//   </targetLanguageCodes>
				XmlNodeList stringNodes = childNode.ChildNodes;
				// Each child node becomes one entry, so <string>fr</string><string>ja</string>
				// yields {"fr", "ja"}. Old comma-separated text is a single text child and yields
				// the one entry "fr,ja,sp", unsplit.
				String[] list = new String[stringNodes.Count];
				for(int j = 0; j < stringNodes.Count; j++)
				{
					list[j] = stringNodes[j].InnerText;
				}
				setTargetLanguageCodes(list);
			}
			else if(childNode.Name.ToLower().Equals("additionalServicesRequest".ToLower()))
			{
				setAdditionalServicesRequest(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("pendingQuote".ToLower()))
			{
				// Only "true" in any case sets the flag. The "True" written by appendElements
				// round-trips, while "yes" or an empty element clears it.
				setPendingQuote("true".Equals(childNode.InnerText, StringComparison.InvariantCultureIgnoreCase));
			}
		}
		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetId", getAssetId());
			appendElement(doc, root, "assetNativeId", getAssetNativeId());
			appendElement(doc, root, "projectId", getProjectId());
			// fileType and contentType are always written through ToString(), and parseNode reads
			// them back by exact name comparison.
			appendElement(doc, root, "fileType", getFileType().ToString());
			appendElement(doc, root, "fileExt", getFileExt());
			appendElement(doc, root, "contentType", getContentType().ToString());
			appendElement(doc, root, "name", getName());
			appendElement(doc, root, "tags", getTags());
			appendElement(doc, root, "description", getDescription());
			appendElement(doc, root, "sourceLanguageCode", getSourceLanguageCode());
			// Without codes, the whole targetLanguageCodes element is left out; parsing such XML
			// into a fresh instance leaves the array null, which validate rejects.
			if(getTargetLanguageCodes() != null)
			{
				XmlElement languages = doc.CreateElement("targetLanguageCodes");
				foreach(String language in getTargetLanguageCodes())
				{
					appendElement(doc, languages, "string", language);
				}
				root.AppendChild(languages);
			}
			appendElement(doc, root, "additionalServicesRequest", getAdditionalServicesRequest());
			// Written only when true, so a missing element reads back as false on a fresh
			// instance.
			if(isPendingQuote())
			{
				appendElement(doc, root, "pendingQuote", isPendingQuote().ToString());
			}
		}

		/// <summary>
		/// Builds the event as indented text with two-space steps and newline endings, using the
		/// same root tag that getJavaTagName returns. Null optional fields are left out, while
		/// fileType, contentType, eventId and createDate are always written. Only name, tags and
		/// description are escaped. This text carries no pendingQuote element; that flag travels
		/// only through appendElements.
		/// </summary>
		public static String RanderToXML(CreateAsset eventObject)
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append("<com.garnonex.model.event.producer.CreateAsset>\n");
			if(eventObject.getAssetId() != null)
			{
				buffer.Append("  <assetId>" + eventObject.getAssetId() + "</assetId>\n");
			}
			if(eventObject.getAssetNativeId() != null)
			{
				buffer.Append("  <assetNativeId>" + eventObject.getAssetNativeId() + "</assetNativeId>\n");
			}
			// new; not part of v1.2
			if(eventObject.getProjectId() != null)
			{
				buffer.Append("  <projectId>" + eventObject.getProjectId() + "</projectId>\n");
			}
			buffer.Append("  <fileType>" + eventObject.getFileType().ToString() + "</fileType>\n");
			if(eventObject.getFileExt() != null)
			{
				buffer.Append("  <fileExt>" + eventObject.getFileExt() + "</fileExt>\n");
			}
			buffer.Append("  <contentType>" + eventObject.getContentType().ToString() + "</contentType>\n");
			if(eventObject.getName() != null)
			{
				buffer.Append("  <name>" + System.Security.SecurityElement.Escape(eventObject.getName()) + "</name>\n");
			}
			if(eventObject.getTags() != null)
			{
				buffer.Append("  <tags>" + System.Security.SecurityElement.Escape(eventObject.getTags()) + "</tags>\n");
			}
			if(eventObject.getDescription() != null)
			{
				buffer.Append("  <description>" + System.Security.SecurityElement.Escape(eventObject.getDescription()) + "</description>\n");
			}
			if(eventObject.getSourceLanguageCode() != null)
			{
				buffer.Append("  <sourceLanguageCode>" + eventObject.getSourceLanguageCode() + "</sourceLanguageCode>\n");
			}
			if(eventObject.getTargetLanguageCodes() != null)
			{
				// Each code becomes a <string> child, the layout that parseNode reads back.
				String[] strs = eventObject.getTargetLanguageCodes();
				buffer.Append("  <targetLanguageCodes>\n");
				foreach(String str in strs)
				{
					buffer.Append("    <string>" + str + "</string>\n");
				}
				buffer.Append("  </targetLanguageCodes>\n");
			}
			if(eventObject.getAdditionalServicesRequest() != null)
			{
				buffer.Append("  <additionalServicesRequest>" + eventObject.getAdditionalServicesRequest() + "</additionalServicesRequest>\n");
			}

			// AbsEvent
			buffer.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
			// Inherited fields come last: createDate goes through xmlJavaDateTime, and the account
			// IDs are written only when set.
			buffer.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
			if(eventObject.getSourceAccountId() != null)
			{
				buffer.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
			}
			if(eventObject.getTargetAccountId() != null)
			{
				buffer.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
			}

			buffer.Append("</com.garnonex.model.event.producer.CreateAsset>");
			return buffer.ToString();
		}

	}
}
