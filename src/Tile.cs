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
    /// One grid cell. x and y are given in cells and kept in pixels, 24 per cell.
    /// </summary>
    public class Tile : PhysicsObject
    {
        public static int TILE_SIZE = 24;
        // Higher than Object.OBJECT_DEPTH, so tiles are drawn behind objects.
        public static float TILE_DEPTH = 50f;

        public bool solid = false;

        public Sprite sprite;

        public Tile(bool solid, int x, int y, string background)
        {
            this.solid = solid;

            this.x = x * TILE_SIZE;
            this.y = y * TILE_SIZE;
            width = TILE_SIZE;
            height = TILE_SIZE;

            sprite = SpriteEngine.CreateSprite(background, new Vector2(this.x, this.y));
            sprite.depth = TILE_DEPTH;
        }
    }
}
