/*
 * Parses a level definition made of [settings], [area], [tile] and [event] sections into a tile
 * grid, tile definitions keyed by symbol, scene objects and named event scripts. Initialize walks
 * the lines with a ReadingMode state and collects everything first. It then registers the tile
 * definitions and places every grid cell through PlaceTile, which also adds solid tiles to
 * Physics.passivePhysicsBodies and creates an Object for any tile with a foreground. DestroyArea
 * erases the sprites and physics entries that placement created, and Refresh runs DestroyArea and
 * then Initialize on the stored definition to rebuild the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VBXSE;

namespace TalkingIsAFreeAction
{
    public class Area
    {
        /// <summary>
        /// Indexed [x, y], column first. Allocated when [/settings] closes, from the width and
        /// height read so far. A cell whose symbol has no definition is left as it was.
        /// </summary>
        public Tile[,] tiles;

        /// <summary>
        /// Kept so Refresh can parse the same lines again.
        /// </summary>
        public string[] definition = null;

        public string name = "area";

        /// <summary>
        /// Read from the settings section. They bound both the placement loop in Initialize and the
        /// clearing loop in DestroyArea.
        /// </summary>
        public int width = 0;
        public int height = 0;

        /// <summary>
        /// Filled with objects from tiles that have a foreground, and later by events. DestroyArea
        /// erases their sprites and empties the list.
        /// </summary>
        public List<Object> objects = new List<Object>();

        /// <summary>
        /// Maps an event name to its script lines. Initialize never clears it, so parsing the same
        /// definition twice without DestroyArea would throw on a duplicate name.
        /// </summary>
        public Dictionary<string, string[]> areaEvents = new Dictionary<string, string[]>();

        /// <summary>
        /// Keyed by TileDefinition.symbol. A symbol defined twice throws when the dictionary is
        /// built.
        /// </summary>
        public Dictionary<string, TileDefinition> tileDefs = new Dictionary<string, TileDefinition>();

        /// <summary>
        /// Reset to true on every Initialize, so only a "timer=off" line in the current definition
        /// turns it off.
        /// </summary>
        public bool timerOn = true;

        public string music = "menu";

        /// <summary>
        /// Tracks which section the parser is inside. In None, only the opening tags are recognised
        /// and every other line is ignored.
        /// </summary>
        private enum ReadingMode
        {
            None,
            Settings,
            Area,
            Tile,
            Event
        }

        /// <summary>
        /// Any key missing from a [tile] block keeps these defaults. An empty foreground means no
        /// Object is created for the tile.
        /// </summary>
        public class TileDefinition
        {
            public string symbol = "?";
            public bool solid = false;
            public string background = "notile";
            public string foreground = "";

            public string onaction = "";
            public string ontouch = "";

            public string special = "";

            public string carryid = "";
            public string parameter = "";

            public TileDefinition() { }
        }

        public Area(string[] definition)
        {
            Initialize(definition);
        }

        public void Initialize(string[] definition)
        {
            this.definition = definition;

            List<string> areaDef = new List<string>();
            List<TileDefinition> tileDefinitions = new List<TileDefinition>();

            timerOn = true;

            ReadingMode mode = ReadingMode.None;

            // Replaced at each [tile] tag and added to the list only when [/tile] is reached.
            TileDefinition tileDef = new TileDefinition();

            string eventName = "";
            List<string> eventDef = new List<string>();

            int i = 0;
            while (i < definition.Length)
            {
                string line = definition[i];

                while (line.StartsWith(" ")) line = line.Substring(1);

                // Comment lines are skipped in every section. Lines between START and END are read
                // by the inner loop below, so comments there are kept.
                if (!line.StartsWith("//"))
                {
                    switch (mode)
                    {
                        case ReadingMode.Settings:
                            if (line.StartsWith("[/settings]"))
                            {
                                // The width and height lines must come before [/settings], because
                                // the grid is sized at this point.
                                tiles = new Tile[width, height];
                                mode = ReadingMode.None;
                            }
                            else
                            {
                                // Unknown keys fall through the switch and are ignored.
                                string type = Util.ReadStringBeforeEquals(line);
                                switch (type)
                                {
                                    case "width": width = Util.ReadIntAfterEquals(line); break;
                                    case "height": height = Util.ReadIntAfterEquals(line); break;
                                    case "name": name = Util.ReadStringAfterEquals(line); break;
                                    case "timer": if (Util.ReadStringAfterEquals(line) == "off") timerOn = false; break;
                                    case "music": music = Util.ReadStringAfterEquals(line); break;
                                }
                            }
                            break;
                        case ReadingMode.Area:
                            if (line.StartsWith("[/area]")) mode = ReadingMode.None;
                            else areaDef.Add(line);
                            break;
                        case ReadingMode.Tile:
                            if (line.StartsWith("[/tile]"))
                            {
                                tileDefinitions.Add(tileDef);
                                mode = ReadingMode.None;
                            }
                            else
                            {
                                string type = Util.ReadStringBeforeEquals(line);
                                switch (type)
                                {
                                    case "symbol": tileDef.symbol = Util.ReadStringAfterEquals(line); break;
                                    // Only the exact value "true" makes a tile solid; any other
                                    // value leaves it false.
                                    case "solid": if (Util.ReadStringAfterEquals(line) == "true") tileDef.solid = true; break;
                                    case "background": tileDef.background = Util.ReadStringAfterEquals(line); break;
                                    case "foreground": tileDef.foreground = Util.ReadStringAfterEquals(line); break;
                                    case "onaction": tileDef.onaction = Util.ReadStringAfterEquals(line); break;
                                    case "ontouch": tileDef.ontouch = Util.ReadStringAfterEquals(line); break;
                                    case "special": tileDef.special = Util.ReadStringAfterEquals(line); break;
                                    case "carryid": tileDef.carryid = Util.ReadStringAfterEquals(line); break;
                                    case "parameter": tileDef.parameter = Util.ReadStringAfterEquals(line); break;
                                }
                            }
                            break;
                        case ReadingMode.Event:
                            if (line.StartsWith("[/event]"))
                            {
                                mode = ReadingMode.None;
                                // An event with no name= line is stored under the empty string.
                                areaEvents.Add(eventName, eventDef.ToArray());
                            }
                            else
                            {
                                if (line.StartsWith("START"))
                                {
                                    i++;
                                    line = definition[i];
                                    while (!line.StartsWith("END"))
                                    {
                                        eventDef.Add(line);
                                        i++;
                                        line = definition[i];
                                    }
                                }
                                else
                                {
                                    string type = Util.ReadStringBeforeEquals(line);
                                    switch (type)
                                    {
                                        case "name": eventName = Util.ReadStringAfterEquals(line); break;
                                    }
                                }
                            }
                            break;
                        case ReadingMode.None:
                            if (line.StartsWith("[settings]")) mode = ReadingMode.Settings;
                            if (line.StartsWith("[area]")) mode = ReadingMode.Area;
                            if (line.StartsWith("[tile]"))
                            {
                                mode = ReadingMode.Tile;
                                tileDef = new TileDefinition();
                            }
                            if (line.StartsWith("[event]"))
                            {
                                mode = ReadingMode.Event;
                                eventDef = new List<string>();
                                eventName = "";
                            }
                            break;
                    }
                }

                i++;
            }

            // Rebuilt here rather than filled during parsing, so every definition exists before
            // any cell is placed.
            tileDefs = new Dictionary<string, TileDefinition>();
            for (int t = 0; t < tileDefinitions.Count; t++)
            {
                tileDefs.Add(tileDefinitions[t].symbol, tileDefinitions[t]);
            }

            // Row t of areaDef gives grid row y = t, and character j gives column x = j. For
            // example, with width 3, the row "#.#" places '#' at x=0, '.' at x=1 and '#' at x=2.
            // There must be at least height rows, each at least width characters long, or
            // Substring or the list index throws.
            for (int t = 0; t < height; t++)
            {
                for (int j = 0; j < width; j++)
                {
                    string symbol = areaDef[t].Substring(j, 1);
                    PlaceTile(symbol, j, t);
                }
            }
        }

        /// <summary>
        /// An undefined symbol leaves the cell as it was. The foreground object is skipped when the
        /// carried item has the same carryid, an empty one excepted. This stops a carried item from
        /// appearing again when the level reloads.
        /// </summary>
        public void PlaceTile(string symbol, int x, int y)
        {
            if (tileDefs.ContainsKey(symbol))
            {
                TileDefinition d = tileDefs[symbol];
                // The Tile receives grid coordinates, while the foreground Object below receives
                // pixel coordinates.
                Tile newTile = new Tile(d.solid, x, y, d.background);
                // Overwrites whatever Tile was in the cell. RemoveTile does not clear the cell, so
                // this write replaces the old Tile.
                tiles[x, y] = newTile;

                if (newTile.solid) Physics.passivePhysicsBodies.Add(newTile);

                if (d.foreground != "")
                {
                    bool canPlace = true;

                    if (Main.carryingObject != null)
                    {
                        if (d.carryid != "" && Main.carryingObject.carryid == d.carryid) canPlace = false;
                    }

                    if (canPlace)
                    {
                        // Grid coordinates become pixels here. For example, cell (2, 1) gives
                        // (2*TILE_SIZE, 1*TILE_SIZE).
                        objects.Add(new Object(d.symbol, d.foreground, x * Tile.TILE_SIZE, y * Tile.TILE_SIZE, d.onaction, d.ontouch, d.special, d.carryid, d.parameter));
                    }
                }
            }
        }

        /// <summary>
        /// Erases the tile's sprite and takes it out of physics, but leaves the Tile in the array
        /// and does not touch any objects on that cell. The changetile event calls PlaceTile right
        /// after this to fill the cell again.
        /// </summary>
        public void RemoveTile(int x, int y)
        {
            if (tiles[x, y] == null) return;

            SpriteEngine.EraseGObject(tiles[x, y].sprite);

            if (Physics.passivePhysicsBodies.Contains(tiles[x, y])) Physics.passivePhysicsBodies.Remove(tiles[x, y]);
        }

        /// <summary>
        /// Clears the events and tile definitions so a following Initialize can add them again
        /// without duplicate-key errors. The tiles array still holds the old Tile references until
        /// it is reallocated.
        /// </summary>
        public void DestroyArea()
        {
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    RemoveTile(j, i);
                }
            }

            areaEvents.Clear();
            tileDefs.Clear();

            for (int i = 0; i < objects.Count; i++) SpriteEngine.EraseGObject(objects[i].sprite);
            objects.Clear();
        }

        /// <summary>
        /// The order matters: Initialize adds to objects and areaEvents without clearing them, so
        /// they must be emptied first.
        /// </summary>
        public void Refresh()
        {
            DestroyArea();
            Initialize(definition);
        }
    }
}
