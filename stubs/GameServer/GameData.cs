// Stand-in for the game's servers: where the game's files are (src/), the asset-bundle zips, and the game-data XML
// rows (src/Assets/Bundles/xml/*.xml) that costs, timers and unit data follow. Read lazily, re-read when a file changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static class GameData
	{
		static string srcDir;
		static readonly Dictionary<string, (DateTime stamp, XDocument doc)> xmlCache = new Dictionary<string, (DateTime, XDocument)>();

		/// <summary>src/ of the game: env GAME_SRC, else found by walking up from the current and the program's folder.</summary>
		public static string SrcDir
		{
			get
			{
				if (srcDir != null) return srcDir;
				string env = Environment.GetEnvironmentVariable("GAME_SRC");
				if (!string.IsNullOrEmpty(env) && Directory.Exists(env)) return srcDir = Path.GetFullPath(env);
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				{
					for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
					{
						string candidate = Path.Combine(d.FullName, "src");
						if (Directory.Exists(Path.Combine(candidate, "Assets"))) return srcDir = candidate;
					}
				}
				throw new DirectoryNotFoundException("src/ of the game not found (set GAME_SRC)");
			}
		}

		public static string BundlesDir { get { return Path.Combine(SrcDir, "Assets", "Bundles"); } }

		/// <summary>The zip of src/Assets/Bundles/&lt;name&gt;/ (files at the zip root); an empty zip if there is no such folder.</summary>
		public static byte[] BundleZip(string name)
		{
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				string dir = Path.Combine(BundlesDir, name);
				if (Directory.Exists(dir))
				{
					foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
					{
						string entry = Path.GetRelativePath(dir, file).Replace('\\', '/');
						zip.CreateEntryFromFile(file, entry);
					}
				}
			}
			return ms.ToArray();
		}

		/// <summary>Bundle folders that exist beside the fixed catalogue.</summary>
		public static IEnumerable<string> ExistingBundles()
		{
			if (!Directory.Exists(BundlesDir)) return Enumerable.Empty<string>();
			return Directory.GetDirectories(BundlesDir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal);
		}

		/// <summary>The game-data file src/Assets/Bundles/xml/&lt;name&gt;.xml, or null while it does not exist.</summary>
		public static XDocument Xml(string name)
		{
			string path = Path.Combine(BundlesDir, "xml", name + ".xml");
			if (!File.Exists(path)) return null;
			DateTime stamp = File.GetLastWriteTimeUtc(path);
			lock (xmlCache)
			{
				if (xmlCache.TryGetValue(name, out var c) && c.stamp == stamp) return c.doc;
				XDocument doc;
				try { doc = XDocument.Load(path); }
				catch (Exception e) { Console.Error.WriteLine("GameServer: cannot read " + path + ": " + e.Message); return null; }
				xmlCache[name] = (stamp, doc);
				return doc;
			}
		}

		public static int Int(XElement e, string attr, int fallback = 0)
		{
			if (e == null) return fallback;
			var a = e.Attribute(attr);
			if (a == null) return fallback;
			double d;
			return double.TryParse(a.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : fallback;
		}

		/// <summary>The rows (root's children) of a data file; none while the file does not exist.</summary>
		public static IEnumerable<XElement> Rows(string name) { return Xml(name)?.Root?.Elements() ?? Enumerable.Empty<XElement>(); }

		/// <summary>The population a unit takes (unit.xml @population).</summary>
		public static int Population(int unitid) { return Int(Unit(unitid), "population"); }

		// ---- unit.xml: units/* @id; specialization @specialization_id; level @level, cost_*, build_time, required_research, add_* ----

		public static XElement Unit(int unitid)
		{
			var doc = Xml("unit");
			return doc?.Root?.Elements().FirstOrDefault(u => Int(u, "id", -1) == unitid);
		}

		/// <summary>Unit ids of unit.xml, or null while the file does not exist.</summary>
		public static List<int> UnitIds()
		{
			var doc = Xml("unit");
			if (doc?.Root == null) return null;
			return doc.Root.Elements().Select(u => Int(u, "id", -1)).Where(id => id >= 0).Distinct().OrderBy(id => id).ToList();
		}

		public static List<int> SpecializationIds(int unitid)
		{
			var u = Unit(unitid);
			var ids = u == null ? new List<int>() : u.Elements("specialization").Select(s => Int(s, "specialization_id")).Distinct().ToList();
			if (!ids.Contains(0)) ids.Insert(0, 0);
			return ids;
		}

		/// <summary>The first specialization of a unit in unit.xml (ships have 11, 21, ...; others 0), or 0.</summary>
		public static int FirstSpecialization(int unitid)
		{
			var spec = Unit(unitid)?.Elements("specialization").FirstOrDefault();
			return spec == null ? 0 : Int(spec, "specialization_id");
		}

		/// <summary>The level row of a unit (specialization, level), or null.</summary>
		public static XElement UnitLevel(int unitid, int specializationId, int level)
		{
			var u = Unit(unitid);
			if (u == null) return null;
			var spec = u.Elements("specialization").FirstOrDefault(s => Int(s, "specialization_id") == specializationId)
				?? u.Elements("specialization").FirstOrDefault();
			return spec?.Elements("level").FirstOrDefault(l => Int(l, "level") == level);
		}

		// ---- map.xml: maps/* @mapid,minx,miny,maxx,maxy,defender_maxy,warp_miny ----

		public static XElement Map(int mapid)
		{
			var doc = Xml("map");
			return doc?.Root?.Elements().FirstOrDefault(m => Int(m, "mapid", -1) == mapid);
		}
	}
}
