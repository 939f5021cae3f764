/*
 * Models an event rejecting a quote for an asset task, with the task id and an optional rejection
 * note. parseNode reads both from child elements and appendElements writes both; the class
 * declares no validate of its own, so callers get the inherited one.
 */
using System;

namespace com.garnonex.model.Event.producer
{
	public class RejectAssetTaskQuote : AbsEvent
	{
			private String assetTaskId;
			private String rejectionNote;

			public String getRejectionNote()
			{
				return rejectionNote;
			}

			public void setRejectionNote(String rejectionNote)
			{
				this.rejectionNote = rejectionNote;
			}

			public string getAssetTaskId()
			{
				return assetTaskId;
			}

			public void setAssetTaskId(String assetTaskId)
			{
				this.assetTaskId = assetTaskId;
			}

			protected override String getJavaTagName()
			{
				return "com.garnonex.model.event.producer.RejectAssetTaskQuote";
			}

			/// <summary>
			/// Case-insensitive matching on the two known names; any other child element is
			/// ignored.
			/// </summary>
			protected override void parseNode(System.Xml.XmlNode childNode)
			{
				if (childNode.Name.ToLower() == ("assetTaskId".ToLower()))
				{
					setAssetTaskId(childNode.InnerText);
				}
				else if (childNode.Name.ToLower() == ("rejectionNote".ToLower()))
				{
					setRejectionNote(childNode.InnerText);
				}
			}


			protected override void appendElements(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
			{
				appendElement(doc, root, "assetTaskId", getAssetTaskId());
				appendElement(doc, root, "rejectionNote", getRejectionNote());
			}
	}
}
