/*
 * Builds every level from the level builders, writes them into one binary file, writes the config
 * tables, then reads the level file back through the game's own CLevelData.Read and prints each
 * level's counts. Main picks the output root, then WriteLevels runs Check on each level before
 * writing it. Check requires a clockwise outline (signed area) and every object's start inside
 * that outline (even-odd test in Inside). A level that fails throws InvalidDataException, which
 * ends the run before Tables.WriteAll is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

// Writes the game's data files from Levels.cs and Tables.cs:
//   Assets/Bundle/Data/Game/levels.bytes        (the layout CLevelData.Read reads)
//   Assets/Bundle/Data/Config/t_<X>List.bytes   (protobuf-net, as TableMgr.Deserialize reads)
// Usage, from anywhere in the repository: dotnet run --project tools/DataWriter [-- OUTPUT_ROOT]
static class Program
{
    static int Main(string[] args)
    {
        // A given argument is made absolute; without one, the root is searched for upward from the
        // current directory.
        string root = args.Length > 0 ? Path.GetFullPath(args[0]) : FindRoot();
        string levelsPath = Path.Combine(root, "Assets", "Bundle", "Data", "Game", "levels.bytes");
        WriteLevels(levelsPath, Levels.All());
        Tables.WriteAll(Path.Combine(root, "Assets", "Bundle", "Data", "Config"));

        // Read the levels back the way the game does.
        var data = new CLevelData();
        // Reading with the game's reader shows whether the write order in WriteLevels still
        // matches the order CLevelData.Read expects.
        data.Read(File.ReadAllBytes(levelsPath));
        foreach (var lv in data.items)
        {
            Console.WriteLine("level {0,2}  chapter {1}  points {2,2}  stars {3}  obstacles {4}  lasers {5}  pods {6}  rings {7}  bosses {8}",
                lv.levelID, lv.chapterID, lv.points.Count, lv.stars.Count, lv.obs_normal.Count, lv.lasers.Count, lv.electricPods.Count, lv.deathRings.Count,
                lv.doomBoss.Count + lv.breedBoss.Count + lv.expandBoss.Count + lv.accelBoss.Count + lv.ghostBoss.Count + lv.smokeBoss.Count);
        }
        Console.WriteLine("wrote {0} levels to {1}", data.items.Length, levelsPath);
        return 0;
    }

    // The repository root: the first folder up from here that holds src/LvData.cs, else two up from this file.
    static string FindRoot([CallerFilePath] string self = "")
    {
        for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
        {
            if (File.Exists(Path.Combine(d.FullName, "src", "LvData.cs"))) return d.FullName;
        }
        // CallerFilePath is filled in at build time with this source file's path, so going two
        // folders up from tools/DataWriter finds the root even when run from elsewhere.
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(self), "..", ".."));
    }

    // Mirrors CLevelData.Read and CLevelItem.Read field by field; the pieces write themselves.
    static void WriteLevels(string path, List<CLevelItem> levels)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var bw = new BinaryWriter(File.Create(path), Encoding.UTF8))
        {
            bw.Write(levels.Count);
            for (int i = 0; i < levels.Count; i++)
            {
                var lv = levels[i];
                // Levels are numbered 1, 2, … by list position; here the number is used only in
                // Check's error messages.
                Check(i + 1, lv);
                // Taking initStarNum from the list keeps the written count equal to the number of
                // stars written after it.
                lv.initStarNum = lv.stars.Count;
                bw.Write(lv.chapterID);
                bw.Write(lv.initStarNum);
                bw.Write(lv.PassPercent);
                bw.Write(lv.guideID);
                bw.Write(lv.points.Count);
                foreach (var p in lv.points) p.Write(bw);
                // Each list goes out as its count followed by its items, in this fixed order; the
                // reader depends on that order.
                WriteList(bw, lv.stars);
                WriteList(bw, lv.obs_normal);
                WriteList(bw, lv.lasers);
                WriteList(bw, lv.electricPods);
                WriteList(bw, lv.deathRings);
                WriteList(bw, lv.doomBoss);
                WriteList(bw, lv.breedBoss);
                WriteList(bw, lv.expandBoss);
                WriteList(bw, lv.accelBoss);
                WriteList(bw, lv.ghostBoss);
                WriteList(bw, lv.smokeBoss);
            }
        }
    }

    static void WriteList(BinaryWriter bw, IList list)
    {
        bw.Write(list.Count);
        // Every item is cast to CShapeObject, so a list holding anything else throws
        // InvalidCastException.
        foreach (CShapeObject o in list) o.Write(bw);
    }

    // Every outline must run clockwise and every piece must start inside it.
    static void Check(int id, CLevelItem lv)
    {
        var pts = lv.points.ConvertAll(p => p.point);
        // Adds up the cross products of neighbouring corners, which gives twice the signed area.
        // For Rect(3, 8) each of the four edges gives -12, so the total is -48, and negative means
        // clockwise.
        float area2 = 0;
        for (int i = 0; i < pts.Count; i++)
        {
            Vector2 a = pts[i], b = pts[(i + 1) % pts.Count];
            area2 += a.x * b.y - b.x * a.y;
        }
        // A zero total, from a flat or self-cancelling outline, is rejected as well.
        if (area2 >= 0) throw new InvalidDataException("level " + id + ": outline is not clockwise");
        var all = new List<CShapeObject>();
        foreach (IList list in new IList[] { lv.stars, lv.obs_normal, lv.lasers, lv.electricPods, lv.deathRings,
                     lv.doomBoss, lv.breedBoss, lv.expandBoss, lv.accelBoss, lv.ghostBoss, lv.smokeBoss })
        {
            foreach (CShapeObject o in list) all.Add(o);
        }
        foreach (var o in all)
        {
            if (!Inside(pts, o.bornPosition)) throw new InvalidDataException("level " + id + ": " + o.name + " starts outside the board");
        }
    }

    static bool Inside(List<Vector2> pts, Vector2 p)
    {
        bool inside = false;
        // Even-odd rule: j trails i, so each edge, including the closing one, is tested once. The
        // strict straddle test skips horizontal edges, so the division never gets a zero
        // denominator.
        for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
        {
            if ((pts[i].y > p.y) != (pts[j].y > p.y) &&
                p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
                inside = !inside;
        }
        return inside;
    }
}
