// Stand-in of the Welririx platform: XML configuration files.
using System;
using System.IO;
using System.Xml;

namespace Welririx.Core.Configuration
{
	public class XMLConfigSource
	{
		/// <summary>The file's path; Windows separators are read as this system's.</summary>
		public string FileName { get; set; }

		/// <summary>Positions the reader on the first child element of the named node.</summary>
		protected Result FindNode(out XmlTextReader reader, string nodeName)
		{
			reader = null;
			try
			{
				string path = FileName.Replace('\\', Path.DirectorySeparatorChar);
				reader = new XmlTextReader(new StringReader(File.ReadAllText(path)));
				reader.WhitespaceHandling = WhitespaceHandling.None;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element && reader.Name == nodeName)
					{
						if (!reader.IsEmptyElement) reader.Read();
						return Result.Success;
					}
				}
				return Result.Failure(9020, "No node " + nodeName + " in " + FileName);
			}
			catch (Exception exc)
			{
				return Result.Failure(9021, exc.Message, exc);
			}
		}
	}
}
