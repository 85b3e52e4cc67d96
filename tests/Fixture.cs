using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using TalkingIsAFreeAction;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The real game, started as Program starts it and run for one frame. What that frame showed
    /// is kept here, since the tests load levels of their own after it.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Main game = new Main();
        public Area start;
        public List<TalkingIsAFreeAction.Object> startObjects;
        public int startSolids;
        public SoundState startMusic;

        public GameFixture()
        {
            game.RunOneFrame();
            start = Main.currentArea;
            startObjects = new List<TalkingIsAFreeAction.Object>(start.objects);
            startSolids = Physics.passivePhysicsBodies.Count;
            startMusic = Audio.currentMusic.State;
        }

        public void Dispose() => game.Dispose();
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    public static class Level
    {
        // A wall, a floor, the player, a talking character and an item, for every test level.
        const string TILES = "[tile]|symbol=#|solid=true|background=wall|[/tile]|[tile]|symbol=.|background=floor|[/tile]|" +
            "[tile]|symbol=@|foreground=player|special=player|[/tile]|[tile]|symbol=N|solid=true|foreground=npc|onaction=talk|[/tile]|" +
            "[tile]|symbol=K|foreground=npc|carryid=key|[/tile]";

        /// <summary>
        /// Writes the level where the game reads levels and switches to it from a new game's state.
        /// Lines are separated by '|'.
        /// </summary>
        public static void Load(string name, string[] rows, string more = "", string settings = "")
        {
            string text = "[settings]|width=" + rows[0].Length + "|height=" + rows.Length + "|" + settings + "|[/settings]|[area]|" +
                string.Join("|", rows) + "|[/area]|" + TILES + "|" + more;
            File.WriteAllLines("Content/Levels/" + name + ".txt", text.Split('|'));
            Main.flags.Clear();
            Main.carryingObject = null;
            Main.currentMode = Main.Mode.Play;
            Main.SwitchLevel(name);
        }

        public static string Event(string name, string lines) => "[event]|name=" + name + "|START|" + lines + "|END|[/event]";

        public static void Run(string lines) => TalkingIsAFreeAction.EventHandler.StartHandling(lines.Split('|'), null);

        public static void Step(int milliseconds, params Keys[] keys) => Main.UpdateGame(new KeyboardState(keys), milliseconds);

        public static void Tap(Keys key)
        {
            Step(16, key);
            Step(16);
        }
    }
}
