/*
 * Event reporting the progress of an asset task: a state string, a percentage, an eta date and
 * notes. validate requires the task ID and the state before the base checks. appendElements and
 * parseNode convert the number and the date to and from text, using int.Parse and the base class's
 * date helpers. RanderToXML builds the text form on its own.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;

namespace com.garnonex.model.Event.provider
{
	public class UpdateAssetTaskState : AbsEvent
	{
		private String assetTaskId;
		private String nativeState;
		/// <summary>
		/// Stored as given, with no range check; parseNode accepts any value that int.Parse
		/// accepts.
		/// </summary>
		private int translationPercentage;
		/// <summary>
		/// DateTime is a value type, so an unset eta is DateTime.MinValue, and both serializers
		/// still write it.
		/// </summary>
		private DateTime eta;
		private String notes;
		public String getAssetTaskId()
		{
			return assetTaskId;
		}
		public DateTime getEta()
		{
			return eta;
		}
		public int getTranslationPercentage()
		{
			return translationPercentage;
		}

		public void setTranslationPercentage(int translationPercentage)
		{
			this.translationPercentage = translationPercentage;
		}
		public String getNativeState()
		{
			return nativeState;
		}
		public String getNotes()
		{
			return notes;
		}

		public void setAssetTaskId(String assetTaskId)
		{
			this.assetTaskId = assetTaskId;
		}
		public void setEta(DateTime eta)
		{
			this.eta = eta;
		}
		public void setNativeState(String nativeState)
		{
			this.nativeState = nativeState;
		}
		public void setNotes(String notes)
		{
			this.notes = notes;
		}
		/// <summary>
		/// Checks the task ID, then the state, and returns the first failing message; an empty
		/// string counts as missing, just as null does.
		/// </summary>
		public String validate()
		{
			if(assetTaskId == null || assetTaskId.Length == 0)
			{
				return "Invalid asset task ID.";
			}
			if(nativeState == null || nativeState.Length == 0)
			{
				return "Invalid native state.";
			}
			return base.validate();
		}

		protected override String getJavaTagName()
		{
			return "com.garnonex.model.event.provider.UpdateAssetTaskState";
		}
		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower().Equals("assetTaskId".ToLower()))
			{
				setAssetTaskId(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("nativeState".ToLower()))
			{
				setNativeState(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("translationPercentage".ToLower()))
			{
				// int.Parse throws FormatException on text such as "50%" or an empty element, and
				// OverflowException above int.MaxValue, which aborts the parse; "75" gives 75.
				setTranslationPercentage(int.Parse(childNode.InnerText));
			}
			else if(childNode.Name.ToLower().Equals("eta".ToLower()))
			{
				setEta(dateTimeFromJavaXml(childNode.InnerText));
			}
			else if(childNode.Name.ToLower().Equals("notes".ToLower()))
			{
				setNotes(childNode.InnerText);
			}
		}
		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
			appendElement(doc, root, "nativeState", getNativeState());
			appendElement(doc, root, "translationPercentage", getTranslationPercentage().ToString());
			appendElement(doc, root, "eta", xmlJavaDateTime(getEta()));
			appendElement(doc, root, "notes", getNotes());
		}

		/// <summary>
		/// translationPercentage and eta are always written, while nativeState and notes are
		/// written only when non-null, and then escaped. assetTaskId is always written and escaped,
		/// and a null ID yields an empty element because Escape returns null for null.
		/// </summary>
		public static String RanderToXML(UpdateAssetTaskState eventObject)
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append("<com.garnonex.model.event.provider.UpdateAssetTaskState>\n");
			buffer.Append("  <assetTaskId>" + SecurityElement.Escape(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
			if(eventObject.getNativeState() != null)
			{
				buffer.Append("  <nativeState>" + SecurityElement.Escape(eventObject.getNativeState()) + "</nativeState>\n");
			}
			buffer.Append("  <translationPercentage>" + eventObject.getTranslationPercentage().ToString() + "</translationPercentage>\n");
			buffer.Append("  <eta>" + xmlJavaDateTime(eventObject.getEta()) + "</eta>\n");
			if(eventObject.getNotes() != null)
			{
				buffer.Append("  <notes>" + SecurityElement.Escape(eventObject.getNotes()) + "</notes>\n");
			}

			// AbsEvent
			buffer.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
			// Inherited fields close the element: eventId is unescaped, createDate goes through
			// xmlJavaDateTime, and each account ID is written only when set.
			buffer.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
			if(eventObject.getSourceAccountId() != null)
			{
				buffer.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
			}
			if(eventObject.getTargetAccountId() != null)
			{
				buffer.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
			}

			buffer.Append("</com.garnonex.model.event.provider.UpdateAssetTaskState>");
			return buffer.ToString();
		}

	}
}
