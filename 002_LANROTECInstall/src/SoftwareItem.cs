/*
 * Describes one installable program. The properties without XmlIgnore (IsAutoRun, Name, Path, Exe,
 * Others) are read from and written to XML. The ignored ones hold state worked out at run time,
 * such as selection, installed path and version.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LANROTEC.Install
{
	public class SoftwareItem
	{
		[XmlIgnore]
		public bool Selected
		{
			get;
			set;
		}
		[XmlIgnore]
		public bool HasInstallPackage
		{
			get;
			set;
		}
		public bool IsAutoRun
		{
			get;
			set;
		}
		public string Name
		{
			get;
			set;
		}
		public string Path
		{
			get;
			set;
		}
		public string Exe
		{
			get;
			set;
		}
		public List<string> Others
		{
			get;
			set;
		}
		[XmlIgnore]
		public string KeyName
		{
			get;
			set;
		}
		[XmlIgnore]
		public string InstallPath
		{
			get;
			set;
		}
		[XmlIgnore]
		public string ExePath
		{
			get;
			set;
		}
		[XmlIgnore]
		public string Version
		{
			get;
			set;
		}
		[XmlIgnore]
		public bool Old
		{
			get;
			set;
		}
		/// <summary>
		/// The package's exe has another version than the installed one.
		/// </summary>
		[XmlIgnore]
		public bool NeedToUpdate
		{
			get;
			set;
		}

		/// <summary>
		/// Builds a new item with the same property values, so a scalar field can change on one
		/// item without touching the other.
		/// </summary>
		public SoftwareItem Clone()
		{
			SoftwareItem si = new SoftwareItem();
			si.Selected = Selected;
			si.HasInstallPackage = HasInstallPackage;
			si.IsAutoRun = IsAutoRun;
			si.Name = Name;
			si.Path = Path;
			si.Exe = Exe;
			si.KeyName = KeyName;
			si.InstallPath = InstallPath;
			si.ExePath = ExePath;
			si.Version = Version;
			si.Old = Old;
			// Only the list reference is copied, so the clone and the original share one Others
			// list.
			si.Others = Others;
			return si;
		}

		/// <summary>
		/// 把软件的文件名转换为Registry 注册的键值
		/// </summary>
		/// <returns></returns>
		public string GetExeKeyName()
		{
			// For example "LANROTEC.Main.exe" becomes "LANROTEC_Main", since dots are replaced in the key
			// name.
			string name = System.IO.Path.GetFileNameWithoutExtension(Exe);
			return name.Replace('.', '_');
		}

	}
}
