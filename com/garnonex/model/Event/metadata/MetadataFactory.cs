/*
 * Static factory that hands out the impl classes behind the IMetadata, IJobMetadata and IAttribute
 * interfaces. getJobMetadataFromXml returns null for null or empty input instead of parsing it.
 */
using System;
using com.garnonex.model.Event.metadata.impl;

namespace com.garnonex.model.Event.metadata
{
	public class MetadataFactory
	{

		public static IMetadata newMetadata()
		{
			return new Metadata();
		}

        public static IJobMetadata newJobMetadata()
		{
			return new JobMetadata();
		}

		public static IAttribute newAttribute(string name, string value)
		{
			return new Attr(name, value);
		}

		public static IJobMetadata getJobMetadataFromXml(string xml)
		{
			if (!string.IsNullOrEmpty(xml))
			{
				return JobMetadata.FromXML(xml);
			}
			return null;
		}
	}

	/// <summary>
	/// Marked obsolete with error set to true, so any reference to it fails to compile.
	/// </summary>
	[Obsolete("Misnamed, do not use", true)]
	public class MetadatFactory : MetadataFactory
	{
	}

}
