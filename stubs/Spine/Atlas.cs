// Stand-in for the Spine runtime's Atlas (outside code): the page names read from .atlas text.
using System.Collections.Generic;
using System.IO;

namespace Spine
{
	public interface TextureLoader
	{
		void Load(AtlasPage page, string path);
	}

	public class AtlasPage
	{
		public string name;
		public override string ToString() { return name; }
	}

	public class Atlas
	{
		readonly List<AtlasPage> pages = new List<AtlasPage>();

		/// <summary>Reads the .atlas text: a page's name is the first line without a colon after a blank line
		/// (or the start); the lines of its settings and regions follow.</summary>
		public Atlas(TextReader reader, string imagesDir, TextureLoader textureLoader)
		{
			bool newPage = true;
			for (string line; (line = reader.ReadLine()) != null;)
			{
				var t = line.Trim();
				if (t.Length == 0) { newPage = true; continue; }
				if (!newPage || t.IndexOf(':') >= 0) continue;
				var page = new AtlasPage { name = t };
				pages.Add(page);
				textureLoader?.Load(page, Path.Combine(imagesDir ?? "", t));
				newPage = false;
			}
		}

		public List<AtlasPage> Pages { get { return pages; } }
	}
}
