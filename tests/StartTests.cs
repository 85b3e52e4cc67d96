/*
 * Checks what the first game frame loaded from the start level, using the values GameFixture kept.
 * It also checks how an area reads sections, comment lines, default settings and events from a
 * level file.
 */
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using TalkingIsAFreeAction;
using VBXSE;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class StartTests
    {
        GameFixture f;

        public StartTests(GameFixture f) { this.f = f; }

        [Fact]
        public void FirstFrameShowsTheStartLevelWithItsMusic()
        {
            // Read from the fixture, since other tests replace currentArea.
            Assert.Equal("start", f.start.name);
            Assert.Equal(new[] { "", "player" }, f.startObjects.Select(o => o.special));
            // Cell (6, 8) at 24 pixels per cell gives (144, 192).
            Assert.Equal(new[] { 6f * 24, 8f * 24 }, new[] { f.startObjects[1].x, f.startObjects[1].y });
            Assert.Equal("talk", f.startObjects[0].onAction);
            Assert.True(f.start.tiles[0, 0].solid);
            Assert.False(f.start.tiles[1, 1].solid);
            Assert.Equal(2 * 20 + 2 * 10 + 1, f.startSolids);
            Assert.Equal(SoundState.Playing, f.startMusic);
        }

        [Fact]
        public void AreaReadsSectionsCommentsDefaultsAndEvents()
        {
            // "?" has no tile definition, so its cell stays null. Lines starting with // outside
            // events and text outside a section are ignored, and the commented width leaves the
            // width taken from the row length, 3.
            Level.Load("rules", new[] { "@.?", "#.." },
                "// [tile]|[tile]|symbol=+|[/tile]|text outside a section| [event]|name=e|START|  // kept| text hi|END|[/event]",
                "//width=9|timer=off");
            Area a = Main.currentArea;

            Assert.Equal(3, a.width);
            Assert.Equal("area", a.name);
            // Without settings, the name and music fall back to "area" and "menu".
            Assert.Equal("menu", a.music);
            Assert.False(a.timerOn);
            Assert.Equal("notile", a.tileDefs["+"].background);
            Assert.False(a.tileDefs.ContainsKey("?"));
            // Event lines keep their leading spaces, and a // line inside an event is kept as a
            // line.
            Assert.Equal(new[] { "  // kept", " text hi" }, a.areaEvents["e"]);
            Assert.Null(a.tiles[2, 0]);
            Assert.Contains(a.tiles[0, 1], Physics.passivePhysicsBodies);
            Assert.DoesNotContain(a.tiles[1, 1], Physics.passivePhysicsBodies);
        }
    }
}
