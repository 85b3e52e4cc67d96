/*
 * Runs an event script one line at a time; all state is static, so only one script is active at a
 * time. StartHandling records the source object, maps label names to line indices and starts
 * execution. ContinueHandling runs a line and recurses to the next one. It stops at a text or
 * finaltext line, which shows the text and switches Main to Text mode, or at stop or the end of
 * the script. To resume a paused script, call ContinueHandling again, and it picks up at
 * currentLine.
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
    public static class EventHandler
    {
        /// <summary>
        /// Index of the next line to run.
        /// </summary>
        public static int currentLine = 0;

        public static string[] currentEvent;
        /// <summary>
        /// True while a script is active. It is cleared by stop or by running past the last line.
        /// </summary>
        public static bool handling = false;

        public static Dictionary<string, int> labels;

        /// <summary>
        /// The object whose event is running. destroyobject acts on it; it may be null.
        /// </summary>
        public static Object sourceObject = null;

        /// <summary>
        /// Labels are lines starting with "==" after any leading spaces, mapped to their index. A
        /// duplicated label throws.
        /// </summary>
        public static void StartHandling(string[] theEvent, Object source)
        {
            sourceObject = source;
            currentEvent = theEvent;
            currentLine = 0;
            handling = true;

            labels = new Dictionary<string, int>();
            for (int i = 0; i < theEvent.Length; i++)
            {
                if (theEvent[i].TrimStart(' ').StartsWith("=="))
                {
                    labels.Add(theEvent[i].TrimStart(' ').Substring(2), i);
                }
            }

            ContinueHandling();
        }

        public static void ContinueHandling()
        {
            // Running past the end of the script is what clears handling when no stop line is
            // present.
            if (currentLine < currentEvent.Length)
            {
                bool cont = true;

                string line = currentEvent[currentLine];

                while (line.StartsWith(" ")) line = line.Substring(1);

                // Comments, label lines and blank lines do nothing but still advance currentLine.
                if (!line.StartsWith("//") && !line.StartsWith("==") && line != "")
                {
                    // Commands and arguments are split on single spaces, so arguments cannot
                    // contain spaces. Text commands take the whole rest of the line instead; for
                    // example, "text Hello there" prints "Hello there".
                    string type = line.Split(' ')[0];
                    switch (type)
                    {
                        case "text": Textbox.PrintText(line.Substring(type.Length + 1)); cont = false; Main.currentMode = Main.Mode.Text; break;
                        case "finaltext": Textbox.PrintText(line.Substring(type.Length + 1), true); cont = false; Main.currentMode = Main.Mode.Text; break;
                        case "stop": handling = false; cont = false; break;
                        // For example, "changetile 3 4 #" clears the tile at x=3, y=4 and places
                        // the '#' definition there.
                        case "changetile":
                            int x = Convert.ToInt32(line.Split(' ')[1]);
                            int y = Convert.ToInt32(line.Split(' ')[2]);
                            Main.currentArea.RemoveTile(x, y);
                            Main.currentArea.PlaceTile(line.Split(' ')[3], x, y);
                            break;
                        case "flag":
                            // The old entry is removed first so that Add does not throw on an
                            // existing flag.
                            if (Main.flags.ContainsKey(line.Split(' ')[1])) Main.flags.Remove(line.Split(' ')[1]);

                            bool flag = false;
                            // Any value other than "on" sets the flag to false.
                            if (line.Split(' ')[2] == "on") flag = true;

                            Main.flags.Add(line.Split(' ')[1], flag);
                            break;
                        case "goto": currentLine = labels[line.Split(' ')[1]]; break;
                        // Jumps when the flag is off or has never been set.
                        case "njump":
                            bool on = false;
                            if (Main.flags.ContainsKey(line.Split(' ')[1]))
                            {
                                on = Main.flags[line.Split(' ')[1]];
                            }
                            if (!on) currentLine = labels[line.Split(' ')[2]];
                            break;
                        // Jumps only when the flag exists and is on.
                        case "jump":
                            bool on2 = false;
                            if (Main.flags.ContainsKey(line.Split(' ')[1]))
                            {
                                on2 = Main.flags[line.Split(' ')[1]];
                            }
                            if (on2) currentLine = labels[line.Split(' ')[2]];
                            break;
                        // Jumps only when something is being carried and its carryid matches the
                        // argument.
                        case "objjump":
                            bool on4 = false;
                            if (Main.carryingObject != null)
                            {
                                on4 = Main.carryingObject.carryid == line.Split(' ')[1];
                            }
                            if (on4) currentLine = labels[line.Split(' ')[2]];
                            break;
                        case "destroyitem":
                            if (Main.carryingObject != null)
                            {
                                SpriteEngine.EraseGObject(Main.carryingObject.sprite);
                                Main.carryingObject = null;
                            }
                            break;
                        case "destroyobject":
                            if (sourceObject != null)
                            {
                                SpriteEngine.EraseGObject(sourceObject.sprite);
                                if (Main.currentArea.objects.Contains(sourceObject)) Main.currentArea.objects.Remove(sourceObject);
                            }
                            break;
                        case "die":
                            Main.player.sprite.enabled = false;
                            break;
                        case "respawn":
                            Main.lifeTimer = 0;
                            break;
                        case "switchlevel":
                            Main.SwitchLevel(line.Split(' ')[1]);
                            break;
                        case "playmusic":
                            Audio.PlayMusic(line.Split(' ')[1]);
                            break;
                        case "playsound":
                            Audio.PlaySound(line.Split(' ')[1]);
                            break;
                        // Builds an Object from the named tile definition at the player's
                        // position; an unknown symbol throws. If nothing is carried, the object
                        // becomes the carried item at depth -1. Otherwise it is left in the area.
                        case "giveitem":
                            Area.TileDefinition d = Main.currentArea.tileDefs[line.Split(' ')[1]];
                            Object o = new Object(d.symbol, d.foreground, Convert.ToInt32(Main.player.x), Convert.ToInt32(Main.player.y), d.onaction, d.ontouch, d.special, d.carryid, d.parameter);

                            if (Main.carryingObject == null)
                            {
                                Main.carryingObject = o;
                                o.sprite.depth = -1f;
                            }
                            else
                            {
                                Main.currentArea.objects.Add(o);
                            }

                            break;
                        case "removeobject":
                            // Matches are collected first and removed afterwards, because removing
                            // while looping by index would skip entries.
                            List<Object> removed = new List<Object>();
                            for (int i = 0; i < Main.currentArea.objects.Count; i++)
                            {
                                if (Main.currentArea.objects[i].symbol == line.Split(' ')[1])
                                {
                                    removed.Add(Main.currentArea.objects[i]);
                                }
                            }

                            for (int i = 0; i < removed.Count; i++)
                            {
                                Main.currentArea.objects.Remove(removed[i]);
                                SpriteEngine.EraseGObject(removed[i].sprite);
                            }
                            break;
                    }
                }

                // Also runs after a jump, so execution continues on the line after the label.
                currentLine++;

                // Each line that does not pause adds a stack frame, so long runs without text nest
                // deeply.
                if (cont) ContinueHandling();
            }
            else
            {
                handling = false;
            }
        }
    }
}
