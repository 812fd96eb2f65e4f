// Stand-in for ScriptHookVDotNet v3 (GTA V): entities are plain objects in the stand-in's world list.
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public abstract class Entity
    {
        static int lastHandle = 0;
        readonly List<Blip> blips = new List<Blip>();
        Vector3 position;
        float heading;

        protected Entity(Model model, Vector3 position, float heading, int health)
        {
            // Handles count up from 1 across every ScriptDomain, because World.Reset never rewinds
            // lastHandle; in the game the handle comes from the engine.
            Handle = ++lastHandle;
            Model = model;
            this.position = position;
            this.heading = heading;
            Health = health;
        }

        public int Handle { get; }
        public Model Model { get; }
        public bool Exists { get; private set; } = true;
        public int Health { get; set; }
        public bool IsAlive => Exists && Health > 0;
        public bool IsPersistent { get; set; }
        /// <summary>
        /// Nothing here works out visibility: the host sets this flag, while in SHVDN it asks the
        /// game whether the entity is drawn.
        /// </summary>
        public bool IsOnScreen { get; set; }
        public bool IsPositionFrozen { get; set; }
        public bool IsBulletProof { get; set; }
        public bool IsCollisionEnabled { get; set; } = true;
        public bool IsCollisionProof { get; set; }
        public bool IsExplosionProof { get; set; }
        public Vector3 Rotation { get; set; }
        // Set by the host: the entity was hit by a weapon.
        public bool DamagedByWeapon { get; set; }

        public virtual Vector3 Position
        {
            get => position;
            set => position = value;
        }

        // Degrees; 0 faces north (+Y), turning left as it grows, as in the game.
        public virtual float Heading
        {
            get => heading;
            set => heading = value;
        }

        /// <summary>
        /// Always exactly one unit ahead of or behind Position along the heading, whatever the
        /// model's size; for example, heading 90 puts the front at Position + (-1, 0, 0).
        /// </summary>
        public Vector3 FrontPosition => Position + Forward * 1f;
        public Vector3 RearPosition => Position + Forward * -1f;

        Vector3 Forward
        {
            get
            {
                double radians = Heading * System.Math.PI / 180.0;
                return new Vector3((float)-System.Math.Sin(radians), (float)System.Math.Cos(radians), 0f);
            }
        }

        public Blip AttachedBlip => blips.FirstOrDefault(b => b.Exists);
        public Blip[] AttachedBlips => blips.Where(b => b.Exists).ToArray();

        public Blip AddBlip()
        {
            Blip blip = new Blip(this);
            blips.Add(blip);
            return blip;
        }

        /// <summary>
        /// Gives back only the flag the host sets, with no record of which weapon hit the entity.
        /// </summary>
        public bool HasBeenDamagedByAnyWeapon() => DamagedByWeapon;

        public bool IsInRange(Vector3 position, float range) => Vector3.Distance(Position, position) <= range;

        public virtual void Delete()
        {
            foreach (Blip blip in AttachedBlips)
            {
                blip.Delete();
            }
            Exists = false;
            World.Remove(this);
        }
    }

    public sealed class Prop : Entity
    {
        internal Prop(Model model, Vector3 position, float heading) : base(model, position, heading, 1000)
        {
        }
    }

    public sealed class Blip
    {
        readonly Entity entity;
        Vector3? position;

        internal Blip(Entity entity)
        {
            this.entity = entity;
        }

        public bool Exists { get; private set; } = true;
        public BlipSprite Sprite { get; set; } = BlipSprite.Standard;
        public BlipColor Color { get; set; } = BlipColor.White;
        public string Name { get; set; } = "";
        public int Rotation { get; set; }
        public float Scale { get; set; } = 1f;
        public bool IsShortRange { get; set; }

        public Vector3 Position
        {
            get => position ?? entity.Position;
            set => position = value;
        }

        public void Delete() => Exists = false;
    }
}
