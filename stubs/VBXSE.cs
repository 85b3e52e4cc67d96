// Stand-in for VBXSE, the author's own sprite engine, which no registry serves. Written from its
// callers in this game alone: named textures, sprites with a depth and animations, drawn by
// MonoGame's SpriteBatch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VBXSE
{
    public static class SpriteEngine
    {
        public static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public static List<Sprite> sprites = new List<Sprite>();

        /// <summary>
        /// Loads every PNG in the folder, keyed by its file name without the extension.
        /// </summary>
        public static void LoadContent(GraphicsDevice device, string folder)
        {
            foreach (string file in Directory.GetFiles(folder, "*.png"))
            {
                textures[Path.GetFileNameWithoutExtension(file)] = Texture2D.FromFile(device, file);
            }
        }

        public static Sprite CreateSprite(string texture, Vector2 position)
        {
            return CreateMultiSprite(new string[1] { texture }, (int)position.X, (int)position.Y, 1f);
        }

        /// <summary>
        /// A sprite that can show any of the textures, the first until an animation plays.
        /// </summary>
        public static Sprite CreateMultiSprite(string[] textures, int x, int y, float scale)
        {
            Sprite s = new Sprite(textures, new Vector2(x, y), scale);
            sprites.Add(s);
            return s;
        }

        public static void EraseGObject(Sprite sprite)
        {
            sprites.Remove(sprite);
        }

        public static void Update(int milliseconds)
        {
            for (int i = 0; i < sprites.Count; i++) sprites[i].elapsed += milliseconds;
        }

        /// <summary>
        /// Higher depth first, so a lower depth is drawn in front.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch)
        {
            foreach (Sprite s in sprites.Where(s => s.enabled).OrderByDescending(s => s.depth))
            {
                spriteBatch.Draw(s.GetImage(), s.position, null, Color.White, 0f, Vector2.Zero, s.scale, SpriteEffects.None, 0f);
            }
        }
    }

    public class Sprite
    {
        public float depth = 0;
        public bool enabled = true;
        public Vector2 position;
        public float scale = 1f;

        public string currentAnimation = "";
        public int elapsed = 0;

        private string[] images;
        private Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        public Sprite(string[] images, Vector2 position, float scale)
        {
            this.images = images;
            this.position = position;
            this.scale = scale;
        }

        public void AddAnimation(string name, Animation animation)
        {
            animations[name] = animation;
        }

        public Texture2D GetImage()
        {
            string image = images[0];
            if (animations.ContainsKey(currentAnimation))
            {
                Animation a = animations[currentAnimation];
                image = images[Array.IndexOf(images, a.firstImage) + elapsed / a.frameTime % a.frames];
            }
            return SpriteEngine.textures[image];
        }
    }

    public class Animation
    {
        public string name;
        public string firstImage;
        public int frames;
        public int frameTime;

        public Animation(string name, string firstImage, int frames, int frameTime)
        {
            this.name = name;
            this.firstImage = firstImage;
            this.frames = frames;
            this.frameTime = frameTime;
        }
    }
}
