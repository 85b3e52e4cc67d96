/*
 * Loads every .xnb asset under the content root's Music and Sound folders into two dictionaries,
 * keyed by file name without folder or extension, and plays them by that key. LoadContent must run
 * before any play call, because both dictionaries stay null until it does. Music goes through one
 * shared SoundEffectInstance that each PlayMusic call replaces. Sounds are either fired off
 * directly or handed back as an instance for the caller to control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VBXSE;

namespace TalkingIsAFreeAction
{
    public static class Audio
    {
        /// <summary>
        /// Keys drop the folder, so two files with the same name in different subfolders throw on
        /// Add.
        /// </summary>
        public static Dictionary<string, SoundEffect> sounds;
        public static Dictionary<string, SoundEffect> music;

        /// <summary>
        /// Holds the one music instance that is playing; it is replaced on every PlayMusic call.
        /// </summary>
        public static SoundEffectInstance currentMusic = null;

        public static void LoadContent(Game game)
        {
            LoadMusic(game);
            LoadSound(game);
        }

        public static void LoadMusic(Game game)
        {
            music = new Dictionary<string, SoundEffect>();

            DirectoryInfo d = new DirectoryInfo(game.Content.RootDirectory + "/Music");
            FileInfo[] Files = d.GetFiles("*", SearchOption.AllDirectories);
            List<string> sheets = new List<string>();
            foreach (FileInfo file in Files)
            {
                // Adding 9 skips "Content" and the separators around it, and the content root must
                // be named Content. For example, ".../Content/Music/town.xnb" becomes "Music/town.xnb".
                string n = file.FullName.Substring(file.FullName.LastIndexOf(Path.DirectorySeparatorChar + "Content" + Path.DirectorySeparatorChar) + 9);

                // Backslashes become '/' so the key extraction below and Content.Load both work
                // with one separator.
                sheets.Add(n.Replace("\\", "/"));
            }

            for (int i = 0; i < sheets.Count; i++)
            {
                // For example, "Music/town.xnb" becomes "Music/town" and then the key "town".
                string key = sheets[i].Substring(0, sheets[i].LastIndexOf("."));
                if (key.Contains("/")) key = key.Substring(key.LastIndexOf("/") + 1);

                // Files that are not .xnb are skipped.
                if (sheets[i].EndsWith(".xnb"))
                {
                    // Content.Load takes the path relative to the content root without the
                    // extension, for example "Music/town".
                    SoundEffect sheet = game.Content.Load<SoundEffect>(sheets[i].Substring(0, sheets[i].LastIndexOf(".")));
                    sheet.Name = key;
                    music.Add(key, sheet);
                }
            }
        }

        /// <summary>
        /// Works the same way as LoadMusic but reads the Sound folder into sounds.
        /// </summary>
        public static void LoadSound(Game game)
        {
            sounds = new Dictionary<string, SoundEffect>();

            DirectoryInfo d = new DirectoryInfo(game.Content.RootDirectory + "/Sound");
            FileInfo[] Files = d.GetFiles("*", SearchOption.AllDirectories);
            List<string> sheets = new List<string>();
            foreach (FileInfo file in Files)
            {
                string n = file.FullName.Substring(file.FullName.LastIndexOf(Path.DirectorySeparatorChar + "Content" + Path.DirectorySeparatorChar) + 9);

                sheets.Add(n.Replace("\\", "/"));
            }

            for (int i = 0; i < sheets.Count; i++)
            {
                string key = sheets[i].Substring(0, sheets[i].LastIndexOf("."));
                if (key.Contains("/")) key = key.Substring(key.LastIndexOf("/") + 1);

                if (sheets[i].EndsWith(".xnb"))
                {
                    SoundEffect sheet = game.Content.Load<SoundEffect>(sheets[i].Substring(0, sheets[i].LastIndexOf(".")));
                    sheet.Name = key;
                    sounds.Add(key, sheet);
                }
            }
        }

        /// <summary>
        /// Unlike PlaySound, an unknown name throws KeyNotFoundException here. Music loops unless
        /// loop is false.
        /// </summary>
        public static void PlayMusic(string name, bool loop = true)
        {
            // The previous instance is stopped only while it is playing.
            if (currentMusic != null)
            {
                if (currentMusic.State == SoundState.Playing)
                {
                    currentMusic.Stop();
                }
            }

            currentMusic = music[name].CreateInstance();
            currentMusic.IsLooped = loop;
            currentMusic.Play();
        }

        public static void PlaySound(string name)
        {
            if (sounds.ContainsKey(name))
            {
                // Each call plays a pooled instance that is released when it ends, so the same
                // sound can overlap with itself.
                sounds[name].Play();
            }
        }

        /// <summary>
        /// Returns null for an unknown name, so callers must check for null. The returned instance
        /// does not start until the caller plays it.
        /// </summary>
        public static SoundEffectInstance PrepareSound(string name)
        {
            if (sounds.ContainsKey(name))
            {
                return sounds[name].CreateInstance();
            }
            else return null;
        }
    }
}
