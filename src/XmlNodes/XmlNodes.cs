/*
 * Maps a QCARConfig XML document for System.Xml.Serialization: the root holds one Tracking
 * element, which holds repeated ImageTarget elements with name and size attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XmlNodes
{
	[Serializable]
	[XmlRoot (ElementName = "ImageTarget")]
	public class ImageTarget
	{
		[XmlAttribute (AttributeName = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Size stays as raw attribute text, so any numeric parsing happens elsewhere.
		/// </summary>
		[XmlAttribute (AttributeName = "size")]
		public string Size { get; set; }
	}

	[XmlRoot (ElementName = "Tracking")]
	public class Tracking
	{
		[XmlElement (ElementName = "ImageTarget")]
		public List<ImageTarget> ImageTarget { get; set; }
	}

	[XmlRoot (ElementName = "QCARConfig")]
	public class QCARConfig
	{
		[XmlElement (ElementName = "Tracking")]
		public Tracking Tracking { get; set; }
	}
}
