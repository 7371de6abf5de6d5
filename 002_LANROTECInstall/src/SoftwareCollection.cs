using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace LANROTEC.Install
{
	/// <summary>
	/// install.xml: the folder new programs go to and the programs the installer knows, read with
	/// XmlSerializer.
	/// </summary>
	public class SoftwareCollection
	{
		public string DefaultInstallPath
		{
			get;
			set;
		}
		public List<SoftwareItem> Items
		{
			get;
			set;
		}

		public static SoftwareCollection Load(string path)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(SoftwareCollection));
			using (FileStream fs = File.OpenRead(path))
			{
				return (SoftwareCollection)serializer.Deserialize(fs);
			}
		}
	}
}
