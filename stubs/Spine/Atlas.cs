// Stand-in for the Spine runtime's Atlas (outside code): page and region names, places and sizes read from .atlas text.
using System;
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
		public int width, height;
		public object rendererObject;
		public override string ToString() { return name; }
	}

	public class AtlasRegion
	{
		public AtlasPage page;
		public string name;
		public int x, y, width, height, index = -1;
		public bool rotate;
		public override string ToString() { return name; }
	}

	public class Atlas
	{
		readonly List<AtlasPage> pages = new List<AtlasPage>();
		readonly List<AtlasRegion> regions = new List<AtlasRegion>();

		/// <summary>Reads the .atlas text: a page name after a blank line, then "key: value" lines; each other
		/// name line starts a region whose indented "key: value" lines follow.</summary>
		public Atlas(TextReader reader, string imagesDir, TextureLoader textureLoader)
		{
			AtlasPage page = null;
			AtlasRegion region = null;
			bool newPage = true;
			for (string line; (line = reader.ReadLine()) != null;)
			{
				var t = line.Trim();
				if (t.Length == 0) { newPage = true; page = null; region = null; continue; }
				int colon = t.IndexOf(':');
				if (colon < 0)
				{
					if (newPage || page == null)
					{
						page = new AtlasPage { name = t };
						pages.Add(page);
						textureLoader?.Load(page, Path.Combine(imagesDir ?? "", t));
						newPage = false;
						region = null;
					}
					else regions.Add(region = new AtlasRegion { page = page, name = t });
					continue;
				}
				var key = t.Substring(0, colon).Trim();
				var v = t.Substring(colon + 1).Split(',');
				int I(int i) { return i < v.Length && int.TryParse(v[i].Trim(), out var n) ? n : 0; }
				if (region == null)
				{
					if (page != null && key == "size") { page.width = I(0); page.height = I(1); }
				}
				else if (key == "xy") { region.x = I(0); region.y = I(1); }
				else if (key == "size") { region.width = I(0); region.height = I(1); }
				else if (key == "rotate") region.rotate = v[0].Trim() != "false";
				else if (key == "index") region.index = I(0);
			}
		}

		public List<AtlasPage> Pages { get { return pages; } }
		public AtlasRegion FindRegion(string name) { return regions.Find(r => r.name == name); }
	}
}
