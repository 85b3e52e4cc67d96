/*
 * Drives Main.UpdateGame directly with made-up keyboard states and frame lengths, each test on a
 * small level written by Level.Load. Walking, text mode, touch and action events, the life timer,
 * respawn, die and final text are checked through the static fields of Main.
 */
using Microsoft.Xna.Framework.Input;
using TalkingIsAFreeAction;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class PlayTests
    {
        /// <summary>
        /// Taking the fixture makes sure content is loaded and one frame has run before any level
        /// here is loaded.
        /// </summary>
        public PlayTests(GameFixture f) { }

        [Fact]
        public void WalkingMovesThePlayerAndTheCarriedItemUntilAWall()
        {
            // The player starts at cell 1, x = 24, with walls at cells 0 and 4.
            Level.Load("walk", new[] { "#@..#" });
            Level.Run("giveitem K");

            Level.Step(100, Keys.Right);
            // 96 px/s over 100 ms is 9.6 px.
            Assert.Equal(24 + 9.6f, Main.player.x, 3);
            Assert.Equal(Main.player.x, Main.player.sprite.position.X);
            Assert.Equal(Main.player.x, Main.carryingObject.sprite.position.X);

            for (int i = 0; i < 20; i++) Level.Step(100, Keys.Right);
            // The wall at cell 4 starts at x = 96, so a 24-wide player stops flush at 72.
            Assert.Equal(72, Main.player.x);
        }

        [Fact]
        public void SpaceShowsTextThatStopsTheTimerAndSpaceAgainRunsOn()
        {
            Level.Load("talk", new[] { "@N" }, Level.Event("talk", "text one|text two|flag talked on|stop"));

            // Tap presses and then releases, so the next Tap counts as a new press.
            Level.Tap(Keys.Space);
            int timer = Main.lifeTimer;
            Assert.Equal(Main.Mode.Text, Main.currentMode);
            Assert.Equal("one", Textbox.text);

            // A 5000 ms frame in Text mode changes neither the timer nor the position.
            Level.Step(5000, Keys.Left);
            Assert.Equal(timer, Main.lifeTimer);
            Assert.Equal(0, Main.player.x);

            Level.Tap(Keys.Space);
            Assert.Equal("two", Textbox.text);
            Level.Tap(Keys.Space);
            Assert.Equal(Main.Mode.Play, Main.currentMode);
            Assert.True(Main.flags["talked"]);
            Assert.False(EventHandler.handling);
        }

        [Fact]
        public void TouchRunsOnceAsTheObjectComesIntoReach()
        {
            Level.Load("touch", new[] { "@...T.." }, "[tile]|symbol=T|foreground=npc|ontouch=ouch|[/tile]|" + Level.Event("ouch", "text ouch"));

            for (int i = 0; i < 20 && Main.currentMode == Main.Mode.Play; i++) Level.Step(100, Keys.Right);
            // The reach rectangle first overlaps T at x = 96 once x + 24 + REACH > 96, that is
            // past 68. Steps of 9.6 px stop within one step after that.
            Assert.InRange(Main.player.x, 96 - 24 - Main.REACH, 96 - 24 - Main.REACH + 9.6f);

            Level.Tap(Keys.Space);
            // T stays in reach, so moving on does not fire the touch again.
            Level.Step(100, Keys.Right);
            Assert.Equal(Main.Mode.Play, Main.currentMode);
        }

        [Fact]
        public void TimerRunningOutAndRespawnBringTheLevelBackKeepingFlagsAndItem()
        {
            Level.Load("life", new[] { "@N.K" }, Level.Event("talk", "flag f on|giveitem K|changetile 2 0 #"));
            Level.Tap(Keys.Space);
            TalkingIsAFreeAction.Object item = Main.carryingObject;
            // Moves the player off (0, 0), so the reset can be seen.
            Level.Step(100, Keys.Down);

            // One frame of the full life time drains the timer to zero.
            Level.Step(Main.LIFE_TIME);
            Assert.False(Main.currentArea.tiles[2, 0].solid);
            Assert.Equal(new[] { 0f, 0f }, new[] { Main.player.x, Main.player.y });
            // Only the player and N remain, because the carried K is not placed again.
            Assert.Equal(2, Main.currentArea.objects.Count);
            Assert.True(Main.flags["f"]);
            Assert.Same(item, Main.carryingObject);
            Assert.Equal(Main.LIFE_TIME, Main.lifeTimer);

            Level.Load("respawn", new[] { "@N." }, Level.Event("talk", "changetile 2 0 #|respawn"), "timer=off");
            // With the timer off, even a long frame leaves the timer full.
            Level.Step(Main.LIFE_TIME * 2);
            Assert.Equal(Main.LIFE_TIME, Main.lifeTimer);
            Level.Tap(Keys.Space);
            Assert.False(Main.currentArea.tiles[2, 0].solid);

            // N has no carryid, so carrying it keeps no object out of the level.
            Level.Run("giveitem N|respawn");
            // Walking works again after respawn.
            Level.Step(100, Keys.Down);
            Assert.Equal(2, Main.currentArea.objects.Count);
            Assert.True(Main.player.y > 0);
        }

        [Fact]
        public void AfterDieThePlayerCannotWalk()
        {
            Level.Load("die", new[] { "@N.." }, Level.Event("talk", "die"));
            Level.Tap(Keys.Space);
            Level.Step(100, Keys.Down);
            // After die the player cannot walk.
            Assert.Equal(0, Main.player.y);
        }

        [Fact]
        public void FinalTextStays()
        {
            Level.Load("end", new[] { "@N" }, Level.Event("talk", "finaltext the end|flag after on"));
            Level.Tap(Keys.Space);
            Level.Tap(Keys.Space);
            Assert.Equal(Main.Mode.Text, Main.currentMode);
            // The script stops at the final text and a further Space does not close it, so the
            // following flag is never set.
            Assert.False(Main.flags.ContainsKey("after"));
        }
    }
}
