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
    /// A box in pixels that Physics can move and collide.
    /// </summary>
    public class PhysicsObject
    {
        public float x = 0;
        public float y = 0;

        public int width = 0;
        public int height = 0;
    }
}
