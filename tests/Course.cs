/*
 * Builds a test course in memory and writes it to disk. The course holds a 7-column tile grid with
 * a wall border, a list of entity records encoded up front, and extra script text. The builder
 * methods return the course, so calls can be chained, and Install must come last. Install copies
 * the shipped resources into a folder, then writes the script, collision, level, tilemap and
 * entity files there. All binary values go through the nested Writer, which is big-endian. Install
 * finally points UNITY_RESOURCES at that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EVDAFEN.Tests
{
    /// <summary>
    /// Writes a course in the level data layout (see the README): like the shipped course, one layer
    /// "main" with side walls and a wall row at each end, plus what a test adds. Positions are in
    /// pixels from the map's top-left corner; the map is 7 tiles (448 pixels) wide.
    /// </summary>
    public class Course
    {
        /// <summary>
        /// These are the tile values stored in the grid and written to the tilemap. The first four
        /// and the three colours also get collision entries in Install.
        /// </summary>
        public const ushort Floor = 0, Wall = 1, Spike = 2, Abyss = 3, Water = 4, Red = 5, Green = 6, Blue = 7;
        public const byte Windmill = 9, Generator = 41, TheMerdinator = 51, Murty = 59, DN2Windmill = 63, Cthulhu = 74, Fish = 75, HomingTurret = 76;
        public const byte VesselStart = 2, LaserDoor = 3, LifeOrb = 5, Door = 6, PuckSlot = 8, Checkpoint = 12, SuperLifeOrb = 20, Mainframe = 24, HudMessage = 65, Puck = 1;

        readonly ushort[,] _tiles;
        readonly List<byte[]> _entities = new List<byte[]>();
        string _scripts = string.Empty;

        public Course(int height)
        {
            // The grid is indexed [column, row]. Row 0, the last row and columns 0 and 6 become
            // Wall. With height 3, only row 1, columns 1 to 5, is Floor; with height 1 or 2, every
            // tile is Wall.
            _tiles = new ushort[7, height];
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < 7; col++)
                    _tiles[col, row] = row == 0 || row == height - 1 || col == 0 || col == 6 ? Wall : Floor;
            }
        }

        /// <summary>
        /// Nothing is checked beyond array indexing, so an out-of-range cell throws
        /// IndexOutOfRangeException. Border walls can be overwritten.
        /// </summary>
        public Course Tile(int col, int row, ushort tile)
        {
            _tiles[col, row] = tile;
            return this;
        }

        /// <summary>
        /// An entity at (x, y) with parameters given as name and value pairs.
        /// </summary>
        public Course Entity(int x, int y, byte type, params string[] parameters)
        {
            // x is cut to 16 bits, while y keeps 32. The count is the number of whole pairs, so a
            // trailing unpaired name is dropped: three strings give a count of 1 and one pair.
            Writer w = new Writer().U16((ushort)x).I32(y).U8(type).U16((ushort)(parameters.Length / 2));
            // Each value string is written twice, after its name.
            for (int i = 0; i + 1 < parameters.Length; i += 2) w.Str(parameters[i]).Str(parameters[i + 1]).Str(parameters[i + 1]);
            _entities.Add(w.Bytes());
            return this;
        }

        /// <summary>
        /// Level scripts added to the shipped ones, in the scripts resource's form.
        /// </summary>
        public Course Scripts(string text)
        {
            // Texts are joined with no separator, so each call must bring its own line breaks.
            _scripts += text;
            return this;
        }

        /// <summary>
        /// Writes the course as the given level, beside the game's own resources, in a folder that
        /// Resources.Load then reads.
        /// </summary>
        public void Install(string folder, int level)
        {
            string root = Path.Combine(folder, "Resources");
            string shipped = Path.Combine(AppContext.BaseDirectory, "Resources");
            // Every shipped file is copied recursively, overwriting older copies, so installing
            // twice into one folder starts from fresh files. scripts.txt is appended below only in
            // this copy.
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(root, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            File.AppendAllText(Path.Combine(root, "scripts.txt"), _scripts);
            Writer collisions = new Writer().U16(257).U8(7);
            Box(collisions, Wall, 7, 0, 0, 64, 64);
            Box(collisions, Spike, 3, 8, 8, 48, 48);
            Box(collisions, Abyss, 6, 0, 0, 64, 64);
            Box(collisions, Water, 8, 0, 0, 64, 64);
            // The colour entries are written inline. They differ from each other only in the third
            // byte (0, 1, 2).
            collisions.U16(Red).U8(1).U8(4).U8(0).F32(0).F32(0).F32(64).F32(64);
            collisions.U16(Green).U8(1).U8(4).U8(1).F32(0).F32(0).F32(64).F32(64);
            collisions.U16(Blue).U8(1).U8(4).U8(2).F32(0).F32(0).F32(64).F32(64);
            // No directory is created here, so the Collisions folder must come from the copied
            // resources, or WriteAllBytes throws DirectoryNotFoundException.
            File.WriteAllBytes(Path.Combine(root, "Collisions", "main.collision.bytes"), collisions.Bytes());
            int width = _tiles.GetLength(0), height = _tiles.GetLength(1);
            Writer tiles = new Writer().U16(256).U16((ushort)width).U16((ushort)height);
            for (int row = 0; row < height; row++)
            {
                // Tiles are written row by row, with columns inside each row, which transposes the
                // [column, row] storage.
                for (int col = 0; col < width; col++) tiles.U16(_tiles[col, row]);
            }
            tiles.U16(1).U16(1);
            Writer entities = new Writer().U16(259).U16((ushort)_entities.Count);
            foreach (byte[] e in _entities) entities.Raw(e);
            // All three level files share the prefix that GetSceneName returns for this level.
            string scene = Path.Combine(root, UserSettings.I.GetSceneName(level));
            // The header stores the grid size times 32 (7 columns give 224), then the name main.
            File.WriteAllBytes(scene + "-level.level.bytes", new Writer().U16(258).I32(width * 32).I32(height * 32).U8(1).Str("main").F32(1f).Bytes());
            File.WriteAllBytes(scene + "-main.tilemap.bytes", tiles.Bytes());
            File.WriteAllBytes(scene + "-main.entities.bytes", entities.Bytes());
            // This sets the variable for the whole process, so a later Install in the same run
            // replaces the folder that earlier tests pointed to.
            Environment.SetEnvironmentVariable("UNITY_RESOURCES", root);
        }

        static void Box(Writer w, ushort tile, byte shape, float x, float y, float width, float height)
        {
            w.U16(tile).U8(1).U8(shape).F32(x).F32(y).F32(width).F32(height);
        }

        class Writer
        {
            readonly List<byte> _bytes = new List<byte>();

            /// <summary>
            /// On little-endian hosts the bytes are reversed, so values are always stored most
            /// significant byte first: U16(258) writes 0x01, 0x02.
            /// </summary>
            Writer Big(byte[] b)
            {
                if (BitConverter.IsLittleEndian) Array.Reverse(b);
                _bytes.AddRange(b);
                return this;
            }

            public Writer U8(byte v) { _bytes.Add(v); return this; }
            public Writer U16(ushort v) { return Big(BitConverter.GetBytes(v)); }
            public Writer I32(int v) { return Big(BitConverter.GetBytes(v)); }
            public Writer F32(float v) { return Big(BitConverter.GetBytes(v)); }
            public Writer Raw(byte[] b) { _bytes.AddRange(b); return this; }
            /// <summary>
            /// The length prefix counts UTF-8 bytes, not characters ("main" gives 0x00, 0x04).
            /// Strings over 65535 bytes wrap in the ushort cast.
            /// </summary>
            public Writer Str(string s) { byte[] b = Encoding.UTF8.GetBytes(s); return U16((ushort)b.Length).Raw(b); }
            public byte[] Bytes() { return _bytes.ToArray(); }
        }
    }
}
