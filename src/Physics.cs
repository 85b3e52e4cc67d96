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
    /// Passive bodies never move. A moving body may touch them edge to edge but not overlap them.
    /// </summary>
    public static class Physics
    {
        public static List<PhysicsObject> passivePhysicsBodies = new List<PhysicsObject>();

        /// <summary>
        /// Moves along x, then along y. A step that would overlap a passive body ends flush
        /// against it instead, so the body lines up with the grid and can still slide along a
        /// wall on the other axis.
        /// </summary>
        public static void Move(PhysicsObject body, float dx, float dy)
        {
            body.x += dx;
            PhysicsObject p = Overlapping(body);
            if (p != null) body.x = dx > 0 ? p.x - body.width : p.x + p.width;

            body.y += dy;
            p = Overlapping(body);
            if (p != null) body.y = dy > 0 ? p.y - body.height : p.y + p.height;
        }

        private static PhysicsObject Overlapping(PhysicsObject body)
        {
            for (int i = 0; i < passivePhysicsBodies.Count; i++)
            {
                PhysicsObject p = passivePhysicsBodies[i];
                if (body.x < p.x + p.width && p.x < body.x + body.width && body.y < p.y + p.height && p.y < body.y + body.height) return p;
            }
            return null;
        }
    }
}
