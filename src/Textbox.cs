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
    /// <summary>
    /// The text shown while Main is in Text mode. A final text is the end of the game and is not
    /// closed.
    /// </summary>
    public static class Textbox
    {
        public static int BOX_HEIGHT = 96;
        public static int MARGIN = 8;

        public static string text = "";
        public static bool final = false;

        public static SpriteFont font;
        public static Texture2D pixel;

        public static void LoadContent(Game game)
        {
            font = game.Content.Load<SpriteFont>("Default");
            pixel = new Texture2D(game.GraphicsDevice, 1, 1);
            pixel.SetData(new Color[1] { Color.White });
        }

        public static void PrintText(string text, bool final = false)
        {
            Textbox.text = text;
            Textbox.final = final;
        }

        /// <summary>
        /// A dark box across the bottom of the screen, the text wrapped by words inside it.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch, Rectangle screen)
        {
            Rectangle box = new Rectangle(MARGIN, screen.Height - BOX_HEIGHT - MARGIN, screen.Width - 2 * MARGIN, BOX_HEIGHT);
            spriteBatch.Draw(pixel, box, Color.Black * 0.8f);

            string wrapped = "";
            string line = "";
            foreach (string word in text.Split(' '))
            {
                if (line != "" && font.MeasureString(line + " " + word).X > box.Width - 2 * MARGIN)
                {
                    wrapped += line + "\n";
                    line = word;
                }
                else line = line == "" ? word : line + " " + word;
            }
            spriteBatch.DrawString(font, wrapped + line, new Vector2(box.X + MARGIN, box.Y + MARGIN), Color.White);
        }
    }
}
