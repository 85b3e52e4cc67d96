/*
 * Runs the game: LoadContent loads the sprite textures, audio and text font and then enters the
 * "start" level, and each Update reads the keyboard, runs one frame of play through UpdateGame and
 * advances sprite animations. UpdateGame works in one of two modes. In Text mode it waits for a
 * fresh Space press, then hands control back to the event handler. In Play mode it counts down the
 * life timer, moves the player through Physics, carries the held item along, and starts touch or
 * action events for objects within reach. All state is static, so SwitchLevel must run before the
 * first UpdateGame to set currentArea and player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VBXSE;

namespace TalkingIsAFreeAction
{
    /// <summary>
    /// The game. Its state is static so that the areas and the scripts can reach it.
    /// </summary>
    public class Main : Game
    {
        /// <summary>
        /// Play moves the player and runs the timer; Text freezes both until Space is pressed.
        /// </summary>
        public enum Mode
        {
            Play,
            Text
        }

        /// <summary>
        /// In milliseconds; Draw shows lifeTimer / 1000, so 29999 left reads as 29.
        /// </summary>
        public static int LIFE_TIME = 30000;
        // Pixels per second: four cells.
        public static float PLAYER_SPEED = 96f;
        // How far past the player's edges an object can be reached.
        public static int REACH = 4;

        /// <summary>
        /// Only UpdateGame sets this back to Play; Text mode comes from the scripts, as the tests
        /// show.
        /// </summary>
        public static Mode currentMode = Mode.Play;

        public static Area currentArea = null;
        /// <summary>
        /// Found by special == "player"; Find gives null when a level has no such object, and
        /// UpdateGame reads it every frame.
        /// </summary>
        public static Object player = null;
        public static Object carryingObject = null;

        public static Dictionary<string, bool> flags = new Dictionary<string, bool>();

        // Milliseconds left of this life.
        public static int lifeTimer = 0;

        /// <summary>
        /// The previous frame's keys, so a held Space counts as one press and not one per frame.
        /// </summary>
        private static KeyboardState lastState;

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        public Main()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Sprites are created while a level loads, so the textures must be ready before
            // SwitchLevel.
            SpriteEngine.LoadContent(GraphicsDevice, Content.RootDirectory + "/Graphics");
            Audio.LoadContent(this);
            Textbox.LoadContent(this);

            SwitchLevel("start");
        }

        /// <summary>
        /// Flags and the carried item are kept, and a level starts with a full life.
        /// </summary>
        public static void SwitchLevel(string name)
        {
            // The old area is torn down first; the tests show its bodies and sprites gone after a
            // switch.
            if (currentArea != null) currentArea.DestroyArea();

            // File.ReadAllLines throws when Content/Levels/<name>.txt is missing.
            currentArea = new Area(File.ReadAllLines("Content/Levels/" + name + ".txt"));
            player = currentArea.objects.Find(o => o.special == "player");
            lifeTimer = LIFE_TIME;

            Audio.PlayMusic(currentArea.music);
        }

        protected override void Update(GameTime gameTime)
        {
            KeyboardState state = Keyboard.GetState();
            if (state.IsKeyDown(Keys.Escape)) Exit();

            // Elapsed time is cut to whole milliseconds, for example 16.67 ms becomes 16, and the
            // same value drives the sprite animations.
            UpdateGame(state, (int)gameTime.ElapsedGameTime.TotalMilliseconds);
            SpriteEngine.Update((int)gameTime.ElapsedGameTime.TotalMilliseconds);

            base.Update(gameTime);
        }

        /// <summary>
        /// One frame of play. At most one event starts in a frame, since an event can change the
        /// objects.
        /// </summary>
        public static void UpdateGame(KeyboardState state, int milliseconds)
        {
            // True only on the frame Space goes down: holding it for three frames gives one press.
            bool act = state.IsKeyDown(Keys.Space) && !lastState.IsKeyDown(Keys.Space);
            // Saved before the Text-mode return, so the press that closes a text is not seen again
            // as a new press in Play.
            lastState = state;

            if (currentMode == Mode.Text)
            {
                if (act && !Textbox.final)
                {
                    // Play is set before the script resumes, so whatever the script does next,
                    // such as showing another text, decides the mode that stays.
                    currentMode = Mode.Play;
                    EventHandler.ContinueHandling();
                }
                // Nothing else runs in Text mode: the timer is frozen and the player stands still.
                return;
            }

            if (currentArea.timerOn) lifeTimer -= milliseconds;
            // <= rather than == because a long frame overshoots: 100 ms left and a 5000 ms frame
            // gives -4900.
            if (lifeTimer <= 0)
            {
                // What a script changed is lost, while flags and the carried item stay.
                currentArea.Refresh();
                // Refresh builds new objects, so the old player reference would point at an object
                // no longer in the area.
                player = currentArea.objects.Find(o => o.special == "player");
                lifeTimer = LIFE_TIME;
            }

            // A disabled player sprite stops walking and touch events, but a Space action is still
            // checked below.
            if (player.sprite.enabled)
            {
                // Example: 96 px/s over 100 ms is 9.6 px. Diagonal input moves the full step on
                // both axes.
                float step = PLAYER_SPEED * milliseconds / 1000f;
                float dx = 0;
                float dy = 0;
                if (state.IsKeyDown(Keys.Left)) dx -= step;
                if (state.IsKeyDown(Keys.Right)) dx += step;
                if (state.IsKeyDown(Keys.Up)) dy -= step;
                if (state.IsKeyDown(Keys.Down)) dy += step;

                // Taken before the move, so a touch event fires only for an object that comes
                // newly into reach.
                List<Object> before = InReach();
                Physics.Move(player, dx, dy);
                player.sprite.position = new Vector2(player.x, player.y);

                if (carryingObject != null)
                {
                    carryingObject.x = player.x;
                    carryingObject.y = player.y;
                    carryingObject.sprite.position = player.sprite.position;
                }

                foreach (Object o in InReach())
                {
                    // An empty name means no event. An unknown name makes the areaEvents lookup
                    // throw.
                    if (o.onTouch != "" && !before.Contains(o))
                    {
                        EventHandler.StartHandling(currentArea.areaEvents[o.onTouch], o);
                        // Return so at most one event starts this frame.
                        return;
                    }
                }
            }

            if (act)
            {
                foreach (Object o in InReach())
                {
                    // The first object in the area's list order with an action wins.
                    if (o.onAction != "")
                    {
                        EventHandler.StartHandling(currentArea.areaEvents[o.onAction], o);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The objects that overlap the player's rectangle grown by REACH, the player left out.
        /// </summary>
        private static List<Object> InReach()
        {
            // Example: a 24x24 player at (24, 0) gives the rectangle (20, -4, 32, 32). Intersects
            // needs real overlap, so edges that only touch do not count.
            Rectangle reach = new Rectangle((int)player.x - REACH, (int)player.y - REACH, player.width + 2 * REACH, player.height + 2 * REACH);
            return currentArea.objects.FindAll(o => o != player && reach.Intersects(new Rectangle((int)o.x, (int)o.y, o.width, o.height)));
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(samplerState: SamplerState.PointClamp);
            SpriteEngine.Draw(spriteBatch);
            // Integer division, so the counter shows whole seconds rounded down.
            if (currentArea.timerOn) spriteBatch.DrawString(Textbox.font, (lifeTimer / 1000).ToString(), new Vector2(Textbox.MARGIN, Textbox.MARGIN), Color.White);
            // Drawn after the sprites, so the box appears over them.
            if (currentMode == Mode.Text) Textbox.Draw(spriteBatch, GraphicsDevice.Viewport.Bounds);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
