/*
 * Runs event scripts straight through EventHandler on small levels and checks what each command
 * leaves behind: flags, jumps and labels, tile changes with their bodies and sprites, carried
 * items, removed objects, level switches, audio, and animated sprites.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using TalkingIsAFreeAction;
using VBXSE;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class ScriptTests
    {
        /// <summary>
        /// The shared game, used to reload audio content.
        /// </summary>
        GameFixture f;

        public ScriptTests(GameFixture f) { this.f = f; }

        [Fact]
        public void FlagsJumpsAndGotoFollowLabels()
        {
            Level.Load("flags", new[] { "@" });
            // Trace: "never" is unset, so njump goes to A; a is on, so njump a X falls through;
            // jump a B jumps; a is turned off, so jump a X falls through; goto reaches the
            // indented label C; stop ends the script before the last line.
            Level.Run("njump never A|flag skipped on|==A|flag a on|njump a X|jump a B|flag skipped on|==B|flag a off|jump a X|goto C|==X|flag skipped on|  ==C|flag done on|stop|flag skipped on");

            Assert.False(Main.flags["a"]);
            Assert.True(Main.flags["done"]);
            Assert.False(Main.flags.ContainsKey("skipped"));
            // Reading a flag in njump does not create it.
            Assert.False(Main.flags.ContainsKey("never"));
        }

        [Fact]
        public void ChangetileReplacesTheTileAndItsBody()
        {
            Level.Load("change", new[] { "@." });
            Tile floor = Main.currentArea.tiles[1, 0];

            Level.Run("changetile 1 0 #");
            Tile wall = Main.currentArea.tiles[1, 0];
            // The replaced tile's sprite leaves the engine and the new wall's body joins the
            // passive bodies.
            Assert.DoesNotContain(floor.sprite, SpriteEngine.sprites);
            Assert.Contains(wall.sprite, SpriteEngine.sprites);
            Assert.Contains(wall, Physics.passivePhysicsBodies);

            Level.Run("changetile 1 0 .");
            Assert.False(Main.currentArea.tiles[1, 0].solid);
            // Putting a non-solid tile in place also removes the old solid tile's body.
            Assert.DoesNotContain(wall, Physics.passivePhysicsBodies);
        }

        [Fact]
        public void ItemsAreGivenTestedAndDestroyed()
        {
            Level.Load("items", new[] { ".@" });
            Level.Run("giveitem K");
            TalkingIsAFreeAction.Object item = Main.carryingObject;
            // The given item moves to the player at x = 24 and gets depth -1, so it is drawn in
            // front of the tiles at depth 50.
            Assert.Equal(new[] { 24f, -1f }, new[] { item.x, item.sprite.depth });

            // objjump jumps on the carried item's carryid. After destroyitem nothing is carried,
            // so the second objjump falls through and sets empty.
            Level.Run("objjump key HAS|flag skipped on|==HAS|giveitem K|destroyitem|objjump key X|flag empty on|==X");
            Assert.Null(Main.carryingObject);
            Assert.DoesNotContain(item.sprite, SpriteEngine.sprites);
            Assert.Equal("K", Main.currentArea.objects[1].symbol);
            Assert.False(Main.flags.ContainsKey("skipped"));
            Assert.True(Main.flags["empty"]);
        }

        [Fact]
        public void DestroyobjectAndRemoveobject()
        {
            // The event's own object N goes with destroyobject, and both K objects go with
            // removeobject K.
            Level.Load("remove", new[] { "@NKK" }, Level.Event("talk", "destroyobject|removeobject K"));
            List<TalkingIsAFreeAction.Object> placed = new List<TalkingIsAFreeAction.Object>(Main.currentArea.objects);

            Level.Tap(Keys.Space);
            Assert.Equal(new[] { Main.player }, Main.currentArea.objects);
            for (int i = 1; i < 4; i++) Assert.DoesNotContain(placed[i].sprite, SpriteEngine.sprites);
        }

        [Fact]
        public void SwitchlevelKeepsFlagsAndTheCarriedItem()
        {
            // "next" is written first so its file exists when the script switches to it.
            Level.Load("next", new[] { "K@" });
            Level.Load("first", new[] { "@#" });
            Area first = Main.currentArea;
            Level.Run("flag f on|giveitem K|switchlevel next");

            Assert.NotSame(first, Main.currentArea);
            Assert.DoesNotContain(first.tiles[1, 0], Physics.passivePhysicsBodies);
            Assert.DoesNotContain(first.tiles[0, 0].sprite, SpriteEngine.sprites);
            // The carried K keeps the K in "next" from being placed there.
            Assert.Equal(new[] { Main.player }, Main.currentArea.objects);
            Assert.NotNull(Main.carryingObject);
            Assert.True(Main.flags["f"]);
        }

        [Fact]
        public void MusicAndSoundCommands()
        {
            Level.Load("audio", new[] { "@" });
            SoundEffectInstance before = Audio.currentMusic;

            // An unknown sound passes silently, and new music stops the old music and loops.
            Level.Run("playsound nosuch|playsound talk|playmusic menu");
            Assert.Equal(SoundState.Stopped, before.State);
            Assert.Equal(SoundState.Playing, Audio.currentMusic.State);
            Assert.True(Audio.currentMusic.IsLooped);

            // An unknown music name throws.
            Assert.Throws<KeyNotFoundException>(() => Level.Run("playmusic nosuch"));
        }

        [Fact]
        public void AudioKeysEveryXnbByBareName()
        {
            Directory.CreateDirectory("Content/Sound/more");
            // A copy in a subfolder must be found under its bare name "step". It is deleted right
            // after loading so later runs start from the same files.
            File.Copy("Content/Sound/talk.xnb", "Content/Sound/more/step.xnb", true);
            Audio.LoadContent(f.game);
            File.Delete("Content/Sound/more/step.xnb");

            Assert.Equal(new[] { "menu" }, Audio.music.Keys);
            Assert.Equal("step", Audio.sounds["step"].Name);
            Assert.NotNull(Audio.PrepareSound("talk"));
            // PrepareSound gives null for an unknown name, which matches playsound nosuch passing
            // silently.
            Assert.Null(Audio.PrepareSound("nosuch"));
        }

        [Fact]
        public void PortalIsAnimated()
        {
            Level.Load("portal", new[] { "@P" }, "[tile]|symbol=P|foreground=portal|[/tile]");
            Sprite portal = Main.currentArea.objects[1].sprite;

            // The frame comes from the sprite's elapsed time and wraps back to portal1 after 300
            // ms in total.
            Assert.Same(SpriteEngine.textures["portal1"], portal.GetImage());
            SpriteEngine.Update(100);
            Assert.Same(SpriteEngine.textures["portal2"], portal.GetImage());
            SpriteEngine.Update(200);
            Assert.Same(SpriteEngine.textures["portal1"], portal.GetImage());
        }
    }
}
