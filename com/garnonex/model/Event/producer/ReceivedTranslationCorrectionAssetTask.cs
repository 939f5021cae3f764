/*
 * Models a received translation-correction task event: the task id, an optional review note, a
 * with-content flag and a file extension. parseNode reads these from child elements, turning the
 * flag text into a bool, and appendElements and RanderToXML write them out, the text form always
 * emitting the flag as lowercase true or false. validate only requires a non-empty task id before
 * deferring to the base event.
 */
using System;
using System.Text;
using System.Xml;

namespace com.garnonex.model.Event.producer
{
	public class ReceivedTranslationCorrectionAssetTask : AbsEvent
	{
			private String assetTaskId;
			private String reviewNote;
			/// <summary>
			/// Defaults to false until set or parsed.
			/// </summary>
			private bool withContent;
			private String fileExt;

			public String getAssetTaskId()
			{
				return assetTaskId;
			}

			public String getFileExt()
			{
				return fileExt;
			}

			public String getReviewNote()
			{
				return reviewNote;
			}

			public bool isWithContent()
			{
				return withContent;
			}

			public void setAssetTaskId(String assetTaskId)
			{
				this.assetTaskId = assetTaskId;
			}

			public void setFileExt(String fileExt)
			{
				this.fileExt = fileExt;
			}

			public void setReviewNote(String reviewNote)
			{
				this.reviewNote = reviewNote;
			}

			public void setWithContent(bool withContent)
			{
				this.withContent = withContent;
			}

			/// <summary>
			/// Only the task id is checked here; the note, flag and extension may all be absent.
			/// </summary>
			public String validate()
			{
				if (assetTaskId == null || assetTaskId.Length == 0)
				{
					return "Invalid asset task ID.";
				}
				return base.validate();
			}

			protected override String getJavaTagName()
			{
				return "com.garnonex.model.event.producer.ReceivedTranslationCorrectionAssetTask";
			}

			protected override void parseNode(System.Xml.XmlNode childNode)
			{
				if (childNode.Name.ToLower() == ("assetTaskId".ToLower()))
				{
					setAssetTaskId(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("reviewNote".ToLower()))
				{
					setReviewNote(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("withContent".ToLower()))
				{
					// Any text other than false in some casing counts as true, so "FALSE" gives
					// false while "no", "0" or an empty element give true.
					setWithContent(!(childNode.InnerText.ToLower().Equals("false")));
				}
				else if (childNode.Name.ToLower() == ("fileExt".ToLower()))
				{
					setFileExt(childNode.InnerText);
				}
			}


			protected override void appendElements(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
			{
				appendElement(doc, root, "assetTaskId", getAssetTaskId());
				appendElement(doc, root, "reviewNote", getReviewNote());
				// bool.ToString yields True or False with a capital letter; the lower-casing in
				// parseNode still reads False back as false.
				appendElement(doc, root, "withContent", isWithContent().ToString());
				appendElement(doc, root, "fileExt", getFileExt());
			}

		private static String escapeXml(Object value)
		{
			return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
		}

		public static String RanderToXML(ReceivedTranslationCorrectionAssetTask eventObject)
		{
            StringBuilder buffer = new StringBuilder();

            buffer.Append("<com.garnonex.model.event.producer.ReceivedTranslationCorrectionAssetTask>\n");
            buffer.Append("  <assetTaskId>" + escapeXml(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
            if (eventObject.getReviewNote() != null)
            {
                buffer.Append("  <reviewNote>" + escapeXml(eventObject.getReviewNote()) + "</reviewNote>\n");
            }
            // The flag is always written, in lowercase, whatever its value.
            if (eventObject.isWithContent())
            {
                buffer.Append("  <withContent>true</withContent>\n");
            }
            else
            {
                buffer.Append("  <withContent>false</withContent>\n");
            }
            if (eventObject.getFileExt() != null)
            {
                buffer.Append("  <fileExt>" + escapeXml(eventObject.getFileExt()) + "</fileExt>\n");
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
            buffer.Append("</com.garnonex.model.event.producer.ReceivedTranslationCorrectionAssetTask>");

            return buffer.ToString();
		}
	}
}
