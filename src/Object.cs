/*
 * A physics-enabled scene object that carries a sprite and the script hooks copied from a tile
 * definition. The constructor first asks GetSpecialSprite for an animated sprite. For any texture
 * name it does not handle, the constructor creates a plain sprite instead. It sets every object's
 * depth and takes the object's size from the sprite image.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VBXSE;

namespace TalkingIsAFreeAction
{
    public class Object : PhysicsObject
    {
        /// <summary>
        /// Applied to every new object; the giveitem event later lowers a carried item to -1.
        /// </summary>
        public static float OBJECT_DEPTH = 40f;

        public Sprite sprite;

        public string symbol = "?";

        public string onAction = "";
        public string onTouch = "";

        public string special = "";
        public string carryid = "";
        public string parameter = "";

        public Object(string symbol, string texture, int x, int y, string onAction = "", string onTouch = "", string special = "", string carryid = "", string parameter = "")
        {
            this.symbol = symbol;

            this.x = x;
            this.y = y;

            sprite = GetSpecialSprite(texture, x, y);
            if (sprite == null)
            {
                sprite = SpriteEngine.CreateSprite(texture, new Vector2(x, y));
            }
            sprite.depth = OBJECT_DEPTH;

            this.onAction = onAction;
            this.onTouch = onTouch;

            this.special = special;
            this.carryid = carryid;
            this.parameter = parameter;

            // The collision size comes from the sprite image, so changing the texture changes the
            // hit box.
            width = sprite.GetImage().Width;
            height = sprite.GetImage().Height;
        }

        /// <summary>
        /// Returns null for any name except "portal", which is the constructor's signal to fall
        /// back to a plain sprite. A portal gets a three-frame sprite with an "animate" animation
        /// that is set as the current one.
        /// </summary>
        public Sprite GetSpecialSprite(string name, int x, int y)
        {
            Sprite s = null;
            switch (name)
            {
                case "portal":
                    s = SpriteEngine.CreateMultiSprite(new string[3] { "portal1", "portal2", "portal3" }, x, y, 1f);
                    s.AddAnimation("animate", new Animation("animate", "portal1", 3, 100));
                    s.currentAnimation = "animate";
                    break;
            }

            return s;
        }
    }
}
